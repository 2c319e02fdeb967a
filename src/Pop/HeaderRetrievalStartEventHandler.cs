namespace dalviLor.Mail.Pop
{
	/// <summary>
	/// Represents the method that handles the Pop3.RetrievingHeader event.
	/// </summary>
	public delegate void HeaderRetrievalStartEventHandler(object sender, HeaderRetrievalStartEventArgs e);
}
