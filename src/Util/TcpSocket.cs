namespace dalviLor.Mail.Util
{
	using System;
	using System.Net;
	using System.Net.Sockets;

	/// <summary>
	/// TCP client that connects to a server and reads from it in chunks of ReceiveBufferSize
	/// bytes, raising DataReceiveProgress after each read.
	/// </summary>
	public class TcpSocket
	{
		/// <summary>
		/// Represents the method that handles the DataReceiveProgress event.
		/// </summary>
		public delegate void DataReceiveProgressEventHandler(object sender, ProgressEventArgs e);

		/// <summary>
		/// Raised after each read from the server.
		/// </summary>
		public event DataReceiveProgressEventHandler DataReceiveProgress;

		private string _serverName;
		private int _port;
		private int _receiveTimeout;
		private int _sendTimeout;
		private int _receiveBufferSize;
		private int _sendBufferSize;
		private Socket _socket;

		/// <summary>
		/// Gets or sets the host name of the server that Connect() connects to.
		/// </summary>
		public string ServerName
		{
			get
			{
				return _serverName;
			}
			set
			{
				_serverName = value;
			}
		}

		/// <summary>
		/// Gets or sets the port that Connect() connects to.
		/// </summary>
		public int Port
		{
			get
			{
				return _port;
			}
			set
			{
				_port = value;
			}
		}

		/// <summary>
		/// Gets or sets the time in milliseconds that a read waits for the server.
		/// </summary>
		public int ReceiveTimeout
		{
			get
			{
				return _receiveTimeout;
			}
			set
			{
				_receiveTimeout = value;
			}
		}

		/// <summary>
		/// Gets or sets the time in milliseconds that a write waits for the server.
		/// </summary>
		public int SendTimeout
		{
			get
			{
				return _sendTimeout;
			}
			set
			{
				_sendTimeout = value;
			}
		}

		/// <summary>
		/// Gets or sets the number of bytes taken in one read from the server.
		/// </summary>
		public int ReceiveBufferSize
		{
			get
			{
				return _receiveBufferSize;
			}
			set
			{
				_receiveBufferSize = value;
			}
		}

		/// <summary>
		/// Gets or sets the size of the socket's send buffer.
		/// </summary>
		public int SendBufferSize
		{
			get
			{
				return _sendBufferSize;
			}
			set
			{
				_sendBufferSize = value;
			}
		}

		/// <summary>
		/// Connects to ServerName on Port, trying each of its addresses in turn.
		/// </summary>
		public void Connect()
		{
			SocketException error = null;
			foreach (IPAddress address in Dns.GetHostAddresses(_serverName))
			{
				try
				{
					Connect(address, _port);
					return;
				}
				catch (SocketException ex)
				{
					error = ex;
				}
			}
			throw error;
		}

		/// <summary>
		/// Connects to the given address and port.
		/// </summary>
		public void Connect(IPAddress address, int port)
		{
			Connect(new IPEndPoint(address, port));
		}

		/// <summary>
		/// Connects to the given end point, closing any earlier connection first.
		/// </summary>
		public virtual void Connect(EndPoint endPoint)
		{
			Close();
			_socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			_socket.ReceiveTimeout = _receiveTimeout;
			_socket.SendTimeout = _sendTimeout;
			_socket.SendBufferSize = _sendBufferSize;
			_socket.Connect(endPoint);
		}

		/// <summary>
		/// Closes the connection, if there is one.
		/// </summary>
		public void Close()
		{
			if (_socket != null)
			{
				_socket.Close();
				_socket = null;
			}
		}

		/// <summary>
		/// Writes the bytes to the server.
		/// </summary>
		protected void Send(byte[] data)
		{
			_socket.Send(data);
		}

		/// <summary>
		/// Reads into the buffer and raises DataReceiveProgress with the bytes of the reply so far,
		/// those received before this read and those it read. Returns the bytes read, 0 when the
		/// server has closed the connection.
		/// </summary>
		protected int Receive(byte[] buffer, int received)
		{
			int read = _socket.Receive(buffer);
			if (DataReceiveProgress != null)
				DataReceiveProgress(this, new ProgressEventArgs(received + read));
			return read;
		}
	}
}
