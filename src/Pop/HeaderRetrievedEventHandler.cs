namespace dalviLor.Mail.Pop
{
	/// <summary>
	/// Represents the method that handles the Pop3.HeaderRetrieved event.
	/// </summary>
	public delegate void HeaderRetrievedEventHandler(object sender, HeaderRetrievedEventArgs e);
}
