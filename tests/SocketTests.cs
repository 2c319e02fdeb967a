/*
 * Tests the Pop3 client's connection and raw command layer: the three ways to address the server,
 * failures on a non-OK greeting and on a closed port, one-line versus dot-terminated replies from
 * SendCommand, and CAPA parsing. The constructor refills the shared mailbox with one mail for each
 * test instance.
 */
namespace dalviLor.Mail.Tests
{
	using System;
	using System.Collections.Specialized;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading;
	using dalviLor.Mail.Pop;
	using Xunit;

	[Collection("Dovecot")]
	public class SocketTests
	{
		private Dovecot _dovecot;

		public SocketTests(Dovecot dovecot)
		{
			_dovecot = dovecot;
			_dovecot.Fill(Dovecot.Mails(1));
		}

		[Fact]
		public void ConnectsByHostnameByIpAddressAndByEndPoint()
		{
			Pop3 byHostname = new Pop3();
			byHostname.Hostname = "localhost";
			byHostname.Port = _dovecot.Port;
			Pop3 byIpAddress = new Pop3();
			byIpAddress.IpAddress = IPAddress.Loopback;
			byIpAddress.Port = _dovecot.Port;
			Pop3 byEndPoint = new Pop3();
			byEndPoint.EndPoint = new IPEndPoint(IPAddress.Loopback, _dovecot.Port);
			// Whichever way the server is addressed, the client goes from None to Authorization
			// with a "+OK" greeting.
			foreach (Pop3 pop3 in new Pop3[] {byHostname, byIpAddress, byEndPoint})
			{
				Assert.Equal(Pop3State.None, pop3.State);
				Assert.True(pop3.Connect());
				Assert.Equal(Pop3State.Authorization, pop3.State);
				Assert.True(pop3.IsConnected);
				Assert.StartsWith("+OK", pop3.ServerResponse);
				pop3.CloseConnection();
			}
		}

		[Fact]
		public void GreetingThatIsNotOkGivesConnectionException()
		{
			// Port 0 lets the OS choose a free port. A one-shot thread sends a "-ERR" greeting and
			// closes, which Connect must report as ConnectionException with IsConnected false.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Thread server = new Thread(delegate()
			{
				Socket client = listener.AcceptSocket();
				client.Send(Encoding.ASCII.GetBytes("-ERR too busy\r\n"));
				client.Close();
			});
			server.Start();
			Pop3 pop3 = new Pop3();
			pop3.EndPoint = listener.LocalEndpoint;
			Assert.Throws<ConnectionException>(delegate { pop3.Connect(); });
			Assert.False(pop3.IsConnected);
			listener.Stop();
		}

		[Fact]
		public void PortWhereNothingListensGivesSocketException()
		{
			Pop3 pop3 = new Pop3();
			pop3.Hostname = "127.0.0.1";
			pop3.Port = Dovecot.FreePort();
			Assert.Throws<SocketException>(delegate { pop3.Connect(); });
		}

		[Fact]
		public void SendCommandReadsOneLineOrUpToTheDotLine()
		{
			Pop3 pop3 = _dovecot.Login();
			pop3.SendCommand("NOOP", false);
			Assert.Equal("+OK\r\n", pop3.ServerResponse);
			// Passing true reads up to the terminating dot line, so the LIST reply ends with the
			// line "1 <size>" and then ".". ServerResponseStream holds the same text.
			pop3.SendCommand("LIST", true);
			Assert.StartsWith("+OK", pop3.ServerResponse);
			Assert.EndsWith("\r\n1 " + Dovecot.Mails(1)[0].Length + "\r\n.\r\n", pop3.ServerResponse);
			Assert.Equal(pop3.ServerResponse, Encoding.Default.GetString(pop3.ServerResponseStream.ToArray()));
			// a refused multi-line command has a one-line reply
			pop3.SendCommand("RETR 9", true);
			Assert.StartsWith("-ERR", pop3.ServerResponse);
			// The NOOP gets its own reply, which shows that the refused RETR did not leave the
			// reader waiting for a dot line.
			pop3.SendCommand("NOOP", false);
			Assert.Equal("+OK\r\n", pop3.ServerResponse);
			pop3.CloseConnection();
		}

		[Fact]
		public void ServerCapabilitiesListsTheCapaLines()
		{
			Pop3 pop3 = _dovecot.Connect();
			StringCollection capabilities = pop3.ServerCapabilities();
			Assert.True(capabilities.Contains("TOP"));
			Assert.True(capabilities.Contains("UIDL"));
			foreach (string capability in capabilities)
			{
				// Entries exclude the status line, the closing dot and trailing carriage returns.
				Assert.False(capability.StartsWith("+OK") || capability == "." || capability.EndsWith("\r"));
			}
			pop3.CloseConnection();
		}
	}
}
