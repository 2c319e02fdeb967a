namespace dalviLor.Mail.Pop
{
	/// <summary>
	/// Represents the method that handles the Pop3.RetrievingMessage event.
	/// </summary>
	public delegate void MessageRetrievalEventHandler(object sender, MessageRetrievalStartEventArgs e);
}
