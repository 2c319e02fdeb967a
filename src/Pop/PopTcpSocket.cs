namespace dalviLor.Mail.Pop
{
	using System;
	using System.IO;
	using System.Net;
	using System.Text;
	using dalviLor.Mail.Util;

	/// <summary>
	/// The POP3 side of TcpSocket: sends commands and reads the server's replies.
	/// </summary>
	public class PopTcpSocket : TcpSocket
	{
		private bool _isServerResponseMultiline;
		private MemoryStream _response = new MemoryStream();

		/// <summary>
		/// Gets or sets whether the reply to the next command runs up to a closing "." line.
		/// </summary>
		public bool IsServerResponseMultiline
		{
			get
			{
				return _isServerResponseMultiline;
			}
			set
			{
				_isServerResponseMultiline = value;
			}
		}

		/// <summary>
		/// Gets the last reply of the server as text, status line and closing "." line included.
		/// </summary>
		public string ServerResponse
		{
			get
			{
				return Encoding.Default.GetString(GetServerResponse());
			}
		}

		/// <summary>
		/// Gets the last reply of the server as bytes.
		/// </summary>
		public byte[] GetServerResponse()
		{
			return _response.ToArray();
		}

		/// <summary>
		/// Connects to the given end point and reads the server's greeting line.
		/// </summary>
		public override void Connect(EndPoint endPoint)
		{
			base.Connect(endPoint);
			_isServerResponseMultiline = false;
			ReadResponse();
		}

		/// <summary>
		/// Sends the command with CRLF, then reads the reply.
		/// </summary>
		public void SendCommand(string command)
		{
			Send(Encoding.Default.GetBytes(command + "\r\n"));
			ReadResponse();
		}

		private void ReadResponse()
		{
			_response = new MemoryStream();
			byte[] buffer = new byte[ReceiveBufferSize];
			int read;
			do
			{
				read = Receive(buffer, (int)_response.Length);
				_response.Write(buffer, 0, read);
			}
			while (read > 0 && ! IsResponseComplete());
		}

		// A reply ends with its first line, or for a multi-line reply with the line "." (CRLF.CRLF);
		// a multi-line reply that starts with -ERR is one line all the same.
		private bool IsResponseComplete()
		{
			byte[] data = _response.GetBuffer();
			int length = (int)_response.Length;
			if (data[length - 1] != '\n')
				return false;
			if (! _isServerResponseMultiline || data[0] == '-')
				return true;
			return length >= 5 && data[length - 3] == '.' && data[length - 4] == '\n';
		}
	}
}
