namespace dalviLor.Mail.Pop
{
	using System;

	/// <summary>
	/// The state after Connect, before Login.
	/// </summary>
	internal class Pop3Authorization : Pop3Abstract
	{
		public Pop3Authorization(Pop3 pop3) : base(pop3)
		{
		}

		/// <summary>
		/// Sends USER, then PASS.
		/// </summary>
		public override void Login(string accountName, string accountPassword)
		{
			Send("USER " + accountName, false);
			Send("PASS " + accountPassword, false);
		}

		/// <summary>
		/// Sends USER and returns whether the reply is +OK.
		/// </summary>
		public override bool AccountExist(string mailbox)
		{
			_pop3.SendCommand("USER " + mailbox, false);
			return _pop3.IsOK();
		}
	}
}
