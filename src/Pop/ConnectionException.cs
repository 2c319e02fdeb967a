namespace dalviLor.Mail.Pop
{
	using System;

	/// <summary>
	/// Thrown by Pop3.Connect when the server's greeting is not +OK.
	/// </summary>
	[Serializable()]
	public class ConnectionException : Exception
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ConnectionException() : base("The POP3 server refused the connection.")
		{
		}
	}
}
