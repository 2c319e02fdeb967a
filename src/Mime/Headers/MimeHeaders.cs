namespace dalviLor.Mail.Mime.Headers
{
	using System;
	using System.Collections.Specialized;

	/// <summary>
	/// The headers of a message, read by name in any case: headers["subject"] finds "Subject:".
	/// </summary>
	[Serializable()]
	public class MimeHeaders : NameValueCollection
	{
	}
}
