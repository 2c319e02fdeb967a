namespace dalviLor.Mail.Tests
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using dalviLor.Mail.Pop;
	using Xunit;

	/// <summary>
	/// Dovecot on 127.0.0.1, started by scripts/dovecot.sh, for the mailbox "test" with the
	/// password "secret". The tests that use it share its mailbox, so they run one at a time.
	/// </summary>
	public class Dovecot : IDisposable
	{
		private string _dir = Path.Combine(Path.GetTempPath(), "dalviLor.Mail.Tests." + Process.GetCurrentProcess().Id);
		private int _port = FreePort();

		public Dovecot()
		{
			Directory.CreateDirectory(_dir);
			Fill();
		}

		public int Port
		{
			get
			{
				return _port;
			}
		}

		/// <summary>
		/// A loopback port where nothing listens.
		/// </summary>
		public static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Short messages whose subjects and bodies hold their labels.
		/// </summary>
		public static string[] Mails(int count)
		{
			string[] mails = new string[count];
			for (int i = 0; i < count; i++)
				mails[i] = "From: sender@example.org\r\nSubject: Message " + (i + 1) + "\r\n\r\nBody " + (i + 1) + "\r\n";
			return mails;
		}

		/// <summary>
		/// Makes the mailbox hold the messages, in their order.
		/// </summary>
		public void Fill(params string[] messages)
		{
			string args = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dovecot.sh") + "\" \"" + _dir + "\" " + _port;
			for (int i = 0; i < messages.Length; i++)
			{
				string file = Path.Combine(_dir, "message" + i + ".eml");
				File.WriteAllText(file, messages[i]);
				args += " \"" + file + "\"";
			}
			ProcessStartInfo start = new ProcessStartInfo("bash", args);
			start.UseShellExecute = false;
			Process script = Process.Start(start);
			script.WaitForExit();
			Assert.Equal(0, script.ExitCode);
		}

		/// <summary>
		/// A Pop3 connected by Hostname and Port.
		/// </summary>
		public Pop3 Connect()
		{
			Pop3 pop3 = new Pop3();
			pop3.Hostname = "127.0.0.1";
			pop3.Port = _port;
			pop3.Connect();
			return pop3;
		}

		/// <summary>
		/// A Pop3 connected and logged in.
		/// </summary>
		public Pop3 Login()
		{
			Pop3 pop3 = Connect();
			pop3.Login("test", "secret");
			return pop3;
		}

		public void Dispose()
		{
			Process.GetProcessById(Int32.Parse(File.ReadAllText(Path.Combine(_dir, "run/master.pid")).Trim())).Kill();
			Directory.Delete(_dir, true);
		}
	}

	/// <summary>
	/// The tests that share one Dovecot.
	/// </summary>
	[CollectionDefinition("Dovecot")]
	public class DovecotCollection : ICollectionFixture<Dovecot>
	{
	}
}
