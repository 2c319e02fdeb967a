namespace dalviLor.Mail.Util
{
	using System;

	/// <summary>
	/// Provides data for the TcpSocket.DataReceiveProgress event.
	/// </summary>
	public class ProgressEventArgs : System.EventArgs
	{
		private int _byteSentReceived;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="byteSentReceived">Bytes of the current reply received so far.</param>
		public ProgressEventArgs(int byteSentReceived)
		{
			_byteSentReceived = byteSentReceived;
		}

		/// <summary>
		/// Gets the bytes of the reply being read that have arrived so far.
		/// </summary>
		public int ByteSentReceived
		{
			get
			{
				return _byteSentReceived;
			}
		}
	}
}
