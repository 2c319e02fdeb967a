namespace dalviLor.Mail.Pop
{
	using System;
	using System.Collections;
	using dalviLor.Mail.Mime;

	/// <summary>
	/// A state of the POP3 session, doing the work of the Pop3 that it is made for. A call that
	/// the state does not take throws InvalidOperationException; each state overrides those it takes.
	/// </summary>
	internal abstract class Pop3Abstract
	{
		protected Pop3 _pop3;

		protected Pop3Abstract(Pop3 pop3)
		{
			_pop3 = pop3;
		}

		/// <summary>
		/// Sends the command and throws InvalidOperationException, with the server's reply as its
		/// message, when the reply is not +OK.
		/// </summary>
		protected void Send(string command, bool haveMultiLineResponse)
		{
			_pop3.SendCommand(command, haveMultiLineResponse);
			if (! _pop3.IsOK())
				throw new InvalidOperationException(_pop3.ServerResponse);
		}

		private InvalidOperationException NotInThisState()
		{
			return new InvalidOperationException("The call is not taken in the " + GetType().Name + " state.");
		}

		/// <summary>
		/// Logs in to the mailbox.
		/// </summary>
		public virtual void Login(string accountName, string accountPassword)
		{
			throw NotInThisState();
		}

		/// <summary>
		/// Returns whether the server takes the mailbox name.
		/// </summary>
		public virtual bool AccountExist(string mailbox)
		{
			throw NotInThisState();
		}

		/// <summary>
		/// Sets the message count and returns the size of the mailbox in bytes.
		/// </summary>
		/// <param name="messageIndex">-1, for the whole mailbox.</param>
		public virtual int GetStatistics(int messageIndex)
		{
			throw NotInThisState();
		}

		/// <summary>
		/// Returns the unique ids of the messages, in label order.
		/// </summary>
		public virtual ArrayList GetMessageList()
		{
			throw NotInThisState();
		}

		/// <summary>
		/// Returns the sizes of the messages as strings, in label order.
		/// </summary>
		public virtual ArrayList GetMessageSizeList()
		{
			throw NotInThisState();
		}

		/// <summary>
		/// Marks the message with the label as deleted on the server.
		/// </summary>
		public virtual void Delete(int messageIndex)
		{
			throw NotInThisState();
		}

		/// <summary>
		/// Clears the deleted marks on the server.
		/// </summary>
		public virtual void Undelete()
		{
			throw NotInThisState();
		}

		/// <summary>
		/// Keeps the session alive.
		/// </summary>
		public virtual void Noop()
		{
			throw NotInThisState();
		}

		/// <summary>
		/// Fetches the headers of the message at the 0-based index.
		/// </summary>
		public virtual Message GetHeaders(int messageIndex)
		{
			throw NotInThisState();
		}

		/// <summary>
		/// Fetches the message with the label.
		/// </summary>
		public virtual Message GetMessage(int messageIndex)
		{
			throw NotInThisState();
		}
	}
}
