/*
 * Runs the Pop3 client against the shared Dovecot fixture. Most tests refill the mailbox with Fill
 * and then open a session through the fixture's Connect or Login. They then check state, counts,
 * headers, bodies and events before calling CloseConnection. Every test in the "Dovecot"
 * collection uses the same fixture, so each one first writes the mailbox contents it later reads.
 */
namespace dalviLor.Mail.Tests
{
	using System;
	using System.Collections;
	using dalviLor.Mail.Mime;
	using dalviLor.Mail.Mime.Headers;
	using dalviLor.Mail.Pop;
	using Xunit;

	[Collection("Dovecot")]
	public class Pop3Tests
	{
		private Dovecot _dovecot;

		public Pop3Tests(Dovecot dovecot)
		{
			_dovecot = dovecot;
		}

		/// <summary>
		/// Appends each Subject followed by a semicolon, so two messages give "Message 1;Message
		/// 2;" and an empty collection gives "". A whole page can then be compared in one
		/// assertion.
		/// </summary>
		private static string Subjects(MessageCollection messages)
		{
			string subjects = "";
			foreach (Message message in messages)
				subjects += message.Headers["Subject"] + ";";
			return subjects;
		}

		[Fact]
		public void LoginGivesTheCountAndSizeOfTheMailbox()
		{
			string[] mails = Dovecot.Mails(3);
			_dovecot.Fill(mails);
			// The size reported at login is expected to be the sum of the raw message lengths.
			int size = mails[0].Length + mails[1].Length + mails[2].Length;
			Pop3 pop3 = _dovecot.Connect();
			LoginEventArgs loggedIn = null;
			pop3.LoggedIn += delegate(object sender, LoginEventArgs e) { loggedIn = e; };
			pop3.Login("test", "secret");
			Assert.Equal(Pop3State.Transaction, pop3.State);
			Assert.Equal(3, loggedIn.MessageCount);
			Assert.Equal(size, loggedIn.TotalSize);
			Assert.Equal(3, pop3.MessageCount);
			Assert.Equal(size, pop3.Size);
			int messages;
			int statSize;
			pop3.GetGeneralStatistics(out messages, out statSize);
			Assert.Equal(3, messages);
			Assert.Equal(size, statSize);
			// The overload without out parameters is called only for its effect on pop3.Size.
			pop3.GetGeneralStatistics();
			Assert.Equal(size, pop3.Size);
			ArrayList ids = pop3.GetMessageUniqueIdList();
			Assert.Equal(3, ids.Count);
			// Comparing the first and last UID catches a list that repeats one id.
			Assert.NotEqual(ids[0], ids[2]);
			pop3.CloseConnection();

			// Login() with no arguments takes its credentials from the Mailbox and Password
			// properties.
			Pop3 fromProperties = _dovecot.Connect();
			fromProperties.Mailbox = "test";
			fromProperties.Password = "secret";
			fromProperties.Login();
			Assert.Equal(3, fromProperties.MessageCount);
			fromProperties.CloseConnection();
		}

		[Fact]
		public void LoginRefusedOrIncompleteAndCallsBeforeLoginThrow()
		{
			_dovecot.Fill(Dovecot.Mails(1));
			Pop3 pop3 = _dovecot.Connect();
			Assert.Throws<InvalidOperationException>(delegate { pop3.GetMessageUniqueIdList(); });
			// A wrong password throws but leaves the session in Authorization, so a later Login on
			// the same connection can still succeed.
			Assert.Throws<InvalidOperationException>(delegate { pop3.Login("test", "wrong"); });
			Assert.Equal(Pop3State.Authorization, pop3.State);
			pop3.Mailbox = "test";
			pop3.Password = null;
			Assert.Throws<ArgumentNullException>(delegate { pop3.Login(); });
			pop3.Login("test", "secret");
			Assert.Equal(1, pop3.MessageCount);
			pop3.CloseConnection();
		}

		[Fact]
		public void AccountExist()
		{
			Pop3 pop3 = _dovecot.Connect();
			Assert.True(pop3.AccountExist("test"));
			pop3.CloseConnection();
		}

		[Fact]
		public void GetsHeadersByLabelByRangeAndByPage()
		{
			_dovecot.Fill(Dovecot.Mails(5));
			Pop3 pop3 = _dovecot.Login();
			// With a limit of 2, each GetMessagesHeader call continues where the previous one
			// stopped, so five messages come back as pages of 2, 2 and 1.
			pop3.MaximumMessagesToFetch = 2;
			Assert.Equal("Message 1;Message 2;", Subjects(pop3.GetMessagesHeader()));
			Assert.Equal("Message 3;Message 4;", Subjects(pop3.GetMessagesHeader()));
			Assert.Equal("Message 5;", Subjects(pop3.GetMessagesHeader()));
			int retrieving = 0;
			MimeHeaders retrieved = null;
			pop3.RetrievingHeader += delegate(object sender, HeaderRetrievalStartEventArgs e) { retrieving = e.MessageIndex; };
			pop3.HeaderRetrieved += delegate(object sender, HeaderRetrievedEventArgs e) { retrieved = e.Headers; };
			// Message numbers start at 1. The event delivers the same MimeHeaders object that the
			// method returns, and HasDownLoaded stays false after a header-only fetch.
			Message header = pop3.GetMessageHeader(2);
			Assert.Equal(2, retrieving);
			Assert.Same(header.Headers, retrieved);
			Assert.Equal("Message 2", header.Headers["subject"]);
			Assert.False(header.HasDownLoaded);
			// Index 6 is past the five messages and is an argument error. On an empty mailbox,
			// index 1 gives InvalidOperationException instead.
			Assert.Throws<ArgumentOutOfRangeException>(delegate { pop3.GetMessageHeader(6); });
			pop3.CloseConnection();

			Pop3 other = _dovecot.Login();
			Assert.Equal("Message 1;Message 2;Message 3;Message 4;Message 5;", Subjects(other.GetMessagesHeader()));
			// The range 2 to 4 includes both ends. The paged call that follows returns message 5,
			// so a range call also moves the paging position to just after its end.
			Assert.Equal("Message 2;Message 3;Message 4;", Subjects(other.GetMessagesHeader(2, 4)));
			other.MaximumMessagesToFetch = 1;
			Assert.Equal("Message 5;", Subjects(other.GetMessagesHeader()));
			other.CloseConnection();

			_dovecot.Fill();
			Pop3 empty = _dovecot.Login();
			Assert.Throws<InvalidOperationException>(delegate { empty.GetMessageHeader(1); });
			empty.CloseConnection();
		}

		[Fact]
		public void GetsMessagesWithHeadersBodyAndProgress()
		{
			// The line starting with a dot checks that POP3 dot-stuffing is undone. The 4000 x's
			// make the message long enough to expect more than ten progress events.
			string body = "First line\r\n.starts with a dot\r\n" + new String('x', 4000) + "\r\n";
			// The folded Subject is expected to be unfolded by dropping the CRLF and keeping the
			// tab, which gives "A folded\tsubject".
			string letter = "From: Ann <ann@example.org>\r\nSubject: A folded\r\n\tsubject\r\nTo: test@localhost\r\n\r\n" + body;
			string[] mails = Dovecot.Mails(3);
			mails[0] = letter;
			_dovecot.Fill(mails);
			Pop3 pop3 = _dovecot.Login();
			int retrieving = 0;
			Message retrieved = null;
			ArrayList progress = new ArrayList();
			pop3.RetrievingMessage += delegate(object sender, MessageRetrievalStartEventArgs e) { retrieving = e.MessageSize; };
			pop3.MessageRetrieved += delegate(object sender, MessageRetrievedEventArgs e) { retrieved = e.EmailMessage; };
			pop3.MessageRetrievalProgress += delegate(object sender, MessageRetrievalProgressEventArgs e) { progress.Add(e); };
			Message message = pop3.GetMessage(1);
			Assert.Same(message, retrieved);
			Assert.Equal(letter.Length, retrieving);
			Assert.True(progress.Count > 10);
			MessageRetrievalProgressEventArgs first = (MessageRetrievalProgressEventArgs)progress[0];
			MessageRetrievalProgressEventArgs last = (MessageRetrievalProgressEventArgs)progress[progress.Count - 1];
			Assert.True(first.DownloadedSize < last.DownloadedSize);
			Assert.Equal(100, last.PercentageCompleted);
			// Header lookups ignore case, so "FROM", "subject" and "To" all match.
			Assert.Equal("Ann <ann@example.org>", message.Headers["FROM"]);
			Assert.Equal("A folded\tsubject", message.Headers["subject"]);
			Assert.Equal("test@localhost", message.Headers["To"]);
			Assert.Equal(body, message.Body);

			pop3.MaximumMessagesToFetch = 2;
			Assert.Equal("A folded\tsubject;Message 2;", Subjects(pop3.GetMessages()));
			Assert.Equal("Message 3;", Subjects(pop3.GetMessages()));
			MessageCollection range = pop3.GetMessages(2, 3);
			// GetMessages(2, 3) is numbered from 1, but the collection it returns is indexed from
			// 0, so range[1] is message 3.
			Assert.Equal("Body 3\r\n", range[1].Body);
			pop3.CloseConnection();
		}

		[Fact]
		public void DeletesAtCloseConnectionUnlessUndeleted()
		{
			_dovecot.Fill(Dovecot.Mails(3));
			Pop3 pop3 = _dovecot.Login();
			// Deletion takes effect only when CloseConnection ends the session. The next session
			// renumbers the messages, so the old message 3 becomes number 2.
			pop3.Delete(2);
			pop3.CloseConnection();
			pop3 = _dovecot.Login();
			Assert.Equal(2, pop3.MessageCount);
			Assert.Equal("Message 3", pop3.GetMessageHeader(2).Headers["Subject"]);
			pop3.Delete(1);
			// Undelete clears the pending deletion, so two messages remain.
			pop3.Undelete();
			pop3.CloseConnection();
			pop3 = _dovecot.Login();
			Assert.Equal(2, pop3.MessageCount);
			pop3.DeleteAll();
			pop3.CloseConnection();
			Assert.Equal(0, _dovecot.Login().MessageCount);
		}

		[Fact]
		public void IncreaseConectionLifeTimeKeepsTheSession()
		{
			_dovecot.Fill(Dovecot.Mails(1));
			Pop3 pop3 = _dovecot.Login();
			pop3.IncreaseConectionLifeTime();
			Assert.Equal("+OK\r\n", pop3.ServerResponse);
			Assert.Equal("Message 1", pop3.GetMessageHeader(1).Headers["Subject"]);
			pop3.CloseConnection();
		}

		[Fact]
		public void CloseConnectionEndsTheSessionAndConnectStartsANewOne()
		{
			_dovecot.Fill(Dovecot.Mails(2));
			Pop3 pop3 = _dovecot.Login();
			pop3.GetMessageHeader(1);
			pop3.CloseConnection();
			// After CloseConnection the client is in Update and disconnected, and commands throw
			// until Connect and Login are called again.
			Assert.Equal(Pop3State.Update, pop3.State);
			Assert.False(pop3.IsConnected);
			Assert.Throws<InvalidOperationException>(delegate { pop3.GetMessageUniqueIdList(); });

			string[] mails = Dovecot.Mails(3);
			// Reversing the order makes the new first subject "Message 3", which shows that the
			// reconnected session reads the refilled mailbox.
			Array.Reverse(mails);
			_dovecot.Fill(mails);
			Assert.True(pop3.Connect());
			pop3.Login("test", "secret");
			Assert.Equal(3, pop3.MessageCount);
			Assert.Equal("Message 3", pop3.GetMessageHeader(1).Headers["Subject"]);
			pop3.CloseConnection();
		}
	}
}
