namespace dalviLor.Mail.Example
{
	using System;
	using dalviLor.Mail.Mime;
	using dalviLor.Mail.Pop;

	/// <summary>
	/// Lists a POP3 mailbox: usage: mono Example.exe HOST PORT MAILBOX PASSWORD
	/// </summary>
	public class Program
	{
		/// <summary>
		/// Entry point.
		/// </summary>
		public static void Main(string[] args)
		{
			Pop3 pop3 = new Pop3();
			pop3.Hostname = args[0];
			pop3.Port = Int32.Parse(args[1]);
			pop3.Connect();
			pop3.Login(args[2], args[3]);
			Console.WriteLine("{0} messages, {1} bytes", pop3.MessageCount, pop3.Size);
			foreach (Message header in pop3.GetMessagesHeader())
			{
				Console.WriteLine("From: {0}  Subject: {1}", header.Headers["From"], header.Headers["Subject"]);
			}
			Console.WriteLine(pop3.GetMessage(1).Body);
			pop3.CloseConnection();
		}
	}
}
