namespace dalviLor.Mail.Pop
{
	/// <summary>
	/// Represents the method that handles the Pop3.MessageRetrievalProgress event.
	/// </summary>
	public delegate void MessageRetrievalProgressEventHandler(object sender, MessageRetrievalProgressEventArgs e);
}
