namespace dalviLor.Mail.Mime
{
	using System;
	using System.Text;
	using dalviLor.Mail.Mime.Headers;

	/// <summary>
	/// A message of the mailbox: its headers, and its body once it has been downloaded.
	/// </summary>
	[Serializable()]
	public class Message
	{
		private string _uniqueId;
		private int _size;
		private bool _isDeleted;
		private bool _isHeaderDownloaded;
		private bool _hasDownloaded;
		private MimeHeaders _headers = new MimeHeaders();
		private string _body;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="onServer">True for an entry that stands for a message on the server.</param>
		public Message(bool onServer)
		{
		}

		/// <summary>
		/// Gets the unique id that the server gives the message.
		/// </summary>
		public string UniqueId
		{
			get
			{
				return _uniqueId;
			}
		}

		/// <summary>
		/// Sets the unique id that the server gives the message.
		/// </summary>
		public void SetUniqueId(string uniqueId)
		{
			_uniqueId = uniqueId;
		}

		/// <summary>
		/// Gets or sets the size of the message in bytes.
		/// </summary>
		public int Size
		{
			get
			{
				return _size;
			}
			set
			{
				_size = value;
			}
		}

		/// <summary>
		/// Marks the message as deleted.
		/// </summary>
		public void Delete()
		{
			_isDeleted = true;
		}

		/// <summary>
		/// Clears the deleted mark.
		/// </summary>
		public void Undelete()
		{
			_isDeleted = false;
		}

		/// <summary>
		/// Gets whether the message is marked as deleted.
		/// </summary>
		public bool IsDeleted
		{
			get
			{
				return _isDeleted;
			}
		}

		/// <summary>
		/// Gets whether the headers have come from the server.
		/// </summary>
		public bool IsHeaderDownloaded
		{
			get
			{
				return _isHeaderDownloaded;
			}
		}

		/// <summary>
		/// Gets whether the whole message has come from the server.
		/// </summary>
		public bool HasDownLoaded
		{
			get
			{
				return _hasDownloaded;
			}
		}

		/// <summary>
		/// Gets the headers of the message.
		/// </summary>
		public MimeHeaders Headers
		{
			get
			{
				return _headers;
			}
		}

		/// <summary>
		/// Gets the body of the message as text: empty when only the headers have come, null before.
		/// </summary>
		public string Body
		{
			get
			{
				return _body;
			}
		}

		/// <summary>
		/// Fills the message from a server's reply to TOP or RETR: the status line and the closing
		/// "." line are left out, the headers run up to the first empty line, and the body follows.
		/// </summary>
		/// <param name="reply">The whole reply, in CRLF lines.</param>
		/// <param name="whole">True when the reply holds the whole message.</param>
		internal void Load(string reply, bool whole)
		{
			string[] lines = reply.Split('\n');
			StringBuilder body = new StringBuilder();
			bool inHeaders = true;
			string name = null;
			string value = null;
			_headers.Clear();
			for (int i = 1; i < lines.Length - 2; i++)
			{
				string line = lines[i].TrimEnd('\r');
				// a line that starts with two dots stands for one that starts with one
				if (line.StartsWith(".."))
					line = line.Substring(1);
				if (! inHeaders)
				{
					body.Append(line).Append("\r\n");
				}
				else if (name != null && line.Length > 0 && (line[0] == ' ' || line[0] == '\t'))
				{
					// a folded line belongs to the header above it
					value += line;
				}
				else
				{
					if (name != null)
						_headers.Add(name, value.Trim());
					name = null;
					int colon = line.IndexOf(':');
					if (colon > 0)
					{
						name = line.Substring(0, colon);
						value = line.Substring(colon + 1);
					}
					inHeaders = line.Length > 0;
				}
			}
			if (name != null)
				_headers.Add(name, value.Trim());
			_body = body.ToString();
			_isHeaderDownloaded = true;
			_hasDownloaded = whole;
		}
	}
}
