namespace dalviLor.Mail.Pop
{
	/// <summary>
	/// Represents the method that handles the Pop3.MessageRetrieved event.
	/// </summary>
	public delegate void MessageRetrivedEventHandler(object sender, MessageRetrievedEventArgs e);
}
