namespace dalviLor.Mail.Pop
{
	/// <summary>
	/// The state after QUIT; it takes no call.
	/// </summary>
	internal class Pop3Update : Pop3Abstract
	{
		public Pop3Update() : base(null)
		{
		}
	}
}
