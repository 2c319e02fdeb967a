namespace dalviLor.Mail.Pop
{
	using System;
	using System.Collections;
	using dalviLor.Mail.Mime;

	/// <summary>
	/// The state after Login.
	/// </summary>
	internal class Pop3Transaction : Pop3Abstract
	{
		public Pop3Transaction(Pop3 pop3) : base(pop3)
		{
		}

		/// <summary>
		/// Sends STAT, sets the message count and returns the size of the mailbox in bytes.
		/// </summary>
		public override int GetStatistics(int messageIndex)
		{
			Send("STAT", false);
			string[] reply = _pop3.ServerResponse.Split(' ');
			_pop3.SetTotalMessageCount(Int32.Parse(reply[1]));
			return Int32.Parse(reply[2]);
		}

		/// <summary>
		/// Sends UIDL and returns the unique ids.
		/// </summary>
		public override ArrayList GetMessageList()
		{
			return GetListing("UIDL");
		}

		/// <summary>
		/// Sends LIST and returns the sizes.
		/// </summary>
		public override ArrayList GetMessageSizeList()
		{
			return GetListing("LIST");
		}

		// Sends a command whose reply has a line "label value" for each message, and returns the
		// values in label order.
		private ArrayList GetListing(string command)
		{
			Send(command, true);
			ArrayList values = new ArrayList();
			string[] lines = _pop3.ServerResponse.Split('\n');
			// Entry 0 is the status line; the last two are the "." line and the empty text after it.
			for (int i = 1; i < lines.Length - 2; i++)
				values.Add(lines[i].Trim().Split(' ')[1]);
			return values;
		}

		/// <summary>
		/// Sends DELE.
		/// </summary>
		public override void Delete(int messageIndex)
		{
			Send("DELE " + messageIndex, false);
		}

		/// <summary>
		/// Sends RSET.
		/// </summary>
		public override void Undelete()
		{
			Send("RSET", false);
		}

		/// <summary>
		/// Sends NOOP.
		/// </summary>
		public override void Noop()
		{
			Send("NOOP", false);
		}

		/// <summary>
		/// Sends TOP for the 0-based index and puts the headers into that cache entry.
		/// </summary>
		public override Message GetHeaders(int messageIndex)
		{
			Send("TOP " + (messageIndex + 1) + " 0", true);
			Message msg = _pop3.messagesCache[messageIndex];
			msg.Load(_pop3.ServerResponse, false);
			return msg;
		}

		/// <summary>
		/// Sends RETR for the label and puts the message into that cache entry. While it downloads,
		/// the entry's size turns on MessageRetrievalProgress.
		/// </summary>
		public override Message GetMessage(int messageIndex)
		{
			Message msg = _pop3.messagesCache[messageIndex - 1];
			_pop3._expectedDataSize = msg.Size;
			try
			{
				Send("RETR " + messageIndex, true);
			}
			finally
			{
				_pop3._expectedDataSize = 0;
			}
			msg.Load(_pop3.ServerResponse, true);
			return msg;
		}
	}
}
