namespace dalviLor.Mail.Pop
{
	/// <summary>
	/// The states of a POP3 session, as Pop3.State gives them.
	/// </summary>
	public enum Pop3State
	{
		/// <summary>Not connected yet.</summary>
		None,
		/// <summary>Connected, waiting for Login.</summary>
		Authorization,
		/// <summary>Logged in.</summary>
		Transaction,
		/// <summary>After QUIT.</summary>
		Update
	}
}
