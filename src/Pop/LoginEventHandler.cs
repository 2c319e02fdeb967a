namespace dalviLor.Mail.Pop
{
	/// <summary>
	/// Represents the method that handles the Pop3.LoggedIn event.
	/// </summary>
	public delegate void LoginEventHandler(object sender, LoginEventArgs e);
}
