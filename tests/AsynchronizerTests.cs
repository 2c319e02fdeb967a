/*
 * Runs Pop3's Begin and End calls against the shared Dovecot mailbox and checks that each End call
 * gives the result of the matching plain call, or throws what that call threw. Each test refills
 * the mailbox with Fill before it connects.
 */
namespace dalviLor.Mail.Tests
{
	using System;
	using System.Net;
	using System.Net.Sockets;
	using System.Threading;
	using dalviLor.Mail.Mime;
	using dalviLor.Mail.Pop;
	using Xunit;

	[Collection("Dovecot")]
	public class AsynchronizerTests
	{
		private Dovecot _dovecot;
		private Message _header;
		private Message _message;
		private ManualResetEvent _ended = new ManualResetEvent(false);

		public AsynchronizerTests(Dovecot dovecot)
		{
			_dovecot = dovecot;
		}

		[Fact]
		public void BeginAndEndCallsGiveWhatTheCallsGive()
		{
			_dovecot.Fill(Dovecot.Mails(2));
			Pop3 pop3 = new Pop3();
			pop3.Hostname = "127.0.0.1";
			pop3.Port = _dovecot.Port;
			// The state object passed to BeginConnect has to come back unchanged as AsyncState.
			IAsyncResult ar = pop3.BeginConnect(null, "state");
			ar.AsyncWaitHandle.WaitOne();
			Assert.Equal("state", ar.AsyncState);
			Assert.True(pop3.EndConnect(ar));

			bool loggedIn = false;
			pop3.LoggedIn += delegate(object sender, LoginEventArgs e) { loggedIn = true; };
			pop3.Mailbox = "test";
			pop3.Password = "secret";
			ar = pop3.BeginLogin(null, null);
			ar.AsyncWaitHandle.WaitOne();
			pop3.EndLogin(ar);
			// Checks that the asynchronous login did not raise LoggedIn.
			Assert.False(loggedIn);
			Assert.Equal(2, pop3.MessageCount);

			// End called from the callback
			pop3.BeginGetMessageHeader(2, delegate(IAsyncResult result) { _header = pop3.EndGetMessageHeader(result); _ended.Set(); }, null);
			_ended.WaitOne();
			Assert.Equal("Message 2", _header.Headers["Subject"]);
			// The first callback left the event set; without Reset the next WaitOne would return
			// before _message is assigned.
			_ended.Reset();
			pop3.BeginGetMessage(1, delegate(IAsyncResult result) { _message = pop3.EndGetMessage(result); _ended.Set(); }, null);
			_ended.WaitOne();
			Assert.Equal("Body 1\r\n", _message.Body);

			ar = pop3.BeginDelete(1, null, null);
			ar.AsyncWaitHandle.WaitOne();
			pop3.EndDelete(ar);
			ar = pop3.BeginSendCommand("STAT", false, null, null);
			ar.AsyncWaitHandle.WaitOne();
			pop3.EndSendCommand(ar);
			// The mailbox held 2 messages and one is now deleted, so STAT reports a count of 1.
			Assert.StartsWith("+OK 1 ", pop3.ServerResponse);
			pop3.CloseConnection();
		}

		[Fact]
		public void EndConnectThrowsWhatConnectThrew()
		{
			Pop3 pop3 = new Pop3();
			pop3.Hostname = "127.0.0.1";
			pop3.Port = Dovecot.FreePort();
			IAsyncResult ar = pop3.BeginConnect(null, null);
			ar.AsyncWaitHandle.WaitOne();
			// FreePort returns a port that nothing listens on, so the connect fails and EndConnect
			// must throw its SocketException.
			Assert.Throws<SocketException>(delegate { pop3.EndConnect(ar); });
		}

		[Fact]
		public void EndCallsThrowWhatTheServerRefused()
		{
			_dovecot.Fill(Dovecot.Mails(1));
			Pop3 pop3 = _dovecot.Connect();
			pop3.Mailbox = "test";
			pop3.Password = "wrong";
			IAsyncResult ar = pop3.BeginLogin(null, null);
			ar.AsyncWaitHandle.WaitOne();
			Assert.Throws<InvalidOperationException>(delegate { pop3.EndLogin(ar); });
			pop3.CloseConnection();

			// message 1 is deleted already
			pop3 = _dovecot.Login();
			// The synchronous Delete marks message 1 first, so the server refuses the asynchronous
			// DELE of the same message.
			pop3.Delete(1);
			ar = pop3.BeginDelete(1, null, null);
			ar.AsyncWaitHandle.WaitOne();
			Assert.Throws<InvalidOperationException>(delegate { pop3.EndDelete(ar); });
			ar = pop3.BeginGetMessageHeader(1, null, null);
			ar.AsyncWaitHandle.WaitOne();
			Assert.Throws<InvalidOperationException>(delegate { pop3.EndGetMessageHeader(ar); });
			pop3.Undelete();
			pop3.CloseConnection();
		}

		[Fact]
		public void EndConnectBeforeTheEndCancelsTheCall()
		{
			// a server that never greets
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Pop3 pop3 = new Pop3();
			pop3.EndPoint = listener.LocalEndpoint;
			IAsyncResult ar = pop3.BeginConnect(null, null);
			// The pause gives the background thread time to block while it waits for a greeting
			// that never comes.
			Thread.Sleep(200);
			DateTime start = DateTime.Now;
			Assert.Throws<ThreadAbortException>(delegate { pop3.EndConnect(ar); });
			// EndConnect must cancel the blocked call rather than wait for a socket timeout, so it
			// has to return within 5 seconds.
			Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(5));
			listener.Stop();
		}
	}
}
