namespace dalviLor.Mail.Pop
{
	using System;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Drawing;
	using System.ComponentModel;
	using System.Collections;
	using System.Resources;
	using System.Collections.Specialized;
    using dalviLor.Mail.Util;
    using dalviLor.Mail.Mime;
    using dalviLor.Mail.Mime.Headers;
	
	/// <summary>
	/// Pop3 Mail Client. This Component can be used to Pop3 mail client.
	/// It is wrapper around POP3 specification. 
	/// It helps in providing communication between POP3 server and this pop3 client.
	/// You need just to set username and password and provide port of server together with IP address 
	/// or Service provider name.
	/// This Component can be used with other Mail server after adding little bit functionality.
	/// Messaging componet so that user will not have to send the commands to the servers
	/// and retrieve the reply.
	/// </summary>
	[
	System.ComponentModel.DefaultEvent("MessageRetrievalProgress"),
	System.ComponentModel.DefaultProperty("Hostname")
	]
	[Serializable()]
	public class Pop3 : System.ComponentModel.Component
	{
		// --Constants--
		private const int SERVER_PORT = 110;
		/// <summary>
		/// Default page size for GetMessagesHeader and GetMessages, and the default value of
		/// MaximumMessagesToFetch.
		/// </summary>
		private const int MESSAGES_TO_FETCH = 300;
		// --Private Fields--
		private int _port = SERVER_PORT;
		// --Internal fields--
		internal int _expectedDataSize;
		/// <summary>
		/// Holds one Message per mailbox entry, filled in by Login. Index i here stands for server
		/// message label i+1.
		/// </summary>
		internal MessageCollection messagesCache = new MessageCollection();
		private PopTcpSocket _server;
		private bool _isConnected;
		/// <summary>
		/// The three *ModeSync flags are cleared by the Begin* methods and set again by the
		/// matching End* methods. While one is false, the events of that operation are not raised.
		/// </summary>
		private bool _getMessageModeSync = true;
		private bool _loginModeSync = true;
		private bool _getHeaderModeSync = true;
		//Paging cursors of GetMessagesHeader() and GetMessages()
		private int _currentIndex=1;
		private int _currentMsgIndex=1;

		/// <summary>
		/// Connect uses _endPoint first, then _ipAddress with _port, and only then Hostname.
		/// </summary>
		private IPAddress _ipAddress = null;
		private EndPoint _endPoint;

		private string _userName;
		private string _password;
		/// <summary>
		/// Message count, set through SetTotalMessageCount. Until that runs it is zero, and the Get
		/// and Delete methods throw InvalidOperationException.
		/// </summary>
		private	int _messages;
		private int _maximumMessagesToFetch = MESSAGES_TO_FETCH;
		private int _size;
		/// <summary>
		/// Current protocol state object. Connect sets it to Pop3Authorization, Login to
		/// Pop3Transaction, and CloseConnection to Pop3Update. State reports it by type name.
		/// </summary>
		private Pop3Abstract _pop;


		// --Delegats for Asynchronising the request--
		#region Delegates
		protected internal delegate bool ConnectEventHandler();
		protected internal delegate void SendCommandEventHandler (string command, 
                                              bool haveMultiLineResponse);
		protected internal delegate void DeleteHandler(int messageIndex);
		protected internal delegate Message GetMessageHandler (int messageIndex);
		protected internal delegate Message GetMessageHeaderHandler (int messageIndex);
		protected internal delegate void LoginHandler ();
		#endregion
		
		/// <summary>
		///		Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// --Constructors--
		/// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="container">Container</param>
		public Pop3(System.ComponentModel.IContainer container)
		{
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            // InitializeComponent must run before license validation and socket setup. It creates
            // the designer container.
            InitializeComponent();
            
            // In this constructor a failed license check only shows a message box and construction
            // continues. The parameterless constructor lets the exception escape.
            try
            {
                LicenseManager.Validate(this.GetType(), this);
            }
            catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            
            // The socket is created here so that the property setters below, such as Port and the
            // timeouts, have something to write to.
            _server = new PopTcpSocket();
			_server.Port = _port;
			// This sets the default 128-byte buffers and 10000 ms timeouts. Values changed before
			// this point would be overwritten.
			RegisterForTcpSocketEvents();

		}


		/// <summary>
        /// Constructor
        /// </summary>
		public Pop3 ()
		{
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            InitializeComponent();
            // A license failure throws out of this constructor.
            LicenseManager.Validate(this.GetType(), this);
            _server = new PopTcpSocket();
			_server.Port = _port;
			RegisterForTcpSocketEvents();

		}

		private void InitializeComponent()
		{ 
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Pop3));

		}

		/// <summary>
		/// Gets or sets the pssword under that mailbox of user resides.
		/// </summary>
		[System.ComponentModel.Browsable(true),
		Description("Need a .NET consultant? Call Jordan Sample, the guru behind this component. [Ph: +1-555-010-0199 or Email: jordan@mailvendor.example]\n\nGet or Set the password of the mailbox."),
		Category("Server")]
		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				_password = value;
			}
		}
		
		/// <summary>
		/// Gets or sets receiveTimeout to server.
		/// </summary>
		[System.ComponentModel.Browsable(true),
		Description("Need a .NET consultant? Call Jordan Sample, the guru behind this component. [Ph: +1-555-010-0199 or Email: jordan@mailvendor.example]\n\nPop3 component will wait for a response from the server for the time set here in milliseconds."),
		DefaultValue(10000),
		Category("General")]
		public int ReceiveTimeout
		{
			get
			{
				return _server.ReceiveTimeout;
			}
			set
			{
				_server.ReceiveTimeout = value;
			}
		}
		
		/// <summary>
		/// Gets or sets sentTimeout to server
		/// </summary>
		[System.ComponentModel.Browsable(true),
		Description("Need a .NET consultant? Call Jordan Sample, the guru behind this component. [Ph: +1-555-010-0199 or Email: jordan@mailvendor.example]\n\nThe component will wait for a response from server after sending some data for this durration set in milliseconds."),
		DefaultValue(10000),
		Category("General")]
		public int SendTimeout
		{
			get
			{
				return _server.SendTimeout;
			}
			set
			{
				_server.SendTimeout = value;
			}
		}
		
		/// <summary>
		/// Connection Status
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public bool IsConnected
		{
			get
			{
				return _isConnected;
			}
		}
		
		/// <summary>
		/// Gets or sets Mailbox name
		/// </summary>
		[System.ComponentModel.Browsable(true),
		Description("Need a .NET consultant? Call Jordan Sample, the guru behind this component. [Ph: +1-555-010-0199 or Email: jordan@mailvendor.example]\n\nMailbox account name."),
		Category("Server")]
		public string Mailbox
		{
			get
			{
				return _userName;
			}
			set
			{
				_userName = value;
			}
		}
		
		/// <summary>
		/// Get size of Mailbox (In Byte)
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public int Size
		{
			get
			{
				return _size;
			}
		}
		
		/// <summary>
		/// Set the size for accessing from dalviLor.Mail.Pop.Pop3Authorization Class.
		/// </summary>
		/// <param name="size"></param>
		internal  void SetSize(int size)
		{
			_size = size;
		}
		
		/// <summary>
		/// Gets number of message in the mailbox
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public int MessageCount
		{
			get
			{
				return _messages;
			}
		}
		
		/// <summary>
		/// Gets or Sets number of messages in the mailbox to retrieve at a time. This value tells the compoent how
		/// many messages it would download at a time.
		/// </summary>
		[System.ComponentModel.Browsable(true),
		Description("Need a .NET consultant? Call Jordan Sample, the guru behind this component. [Ph: +1-555-010-0199 or Email: jordan@mailvendor.example]\n\nSet the maximum number of messages that could be fetced in one go."),
		System.ComponentModel.DefaultValue(MESSAGES_TO_FETCH),
		Category("General")]
		public int MaximumMessagesToFetch
		{
			get
			{
				return _maximumMessagesToFetch;
			}
			set
			{
				_maximumMessagesToFetch = value;
			}
		}
		
		/// <summary>
		/// String representation of last reverived response. NULL if no response received.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string ServerResponse
		{
			get
			{
				return _server.ServerResponse;
			}
		}
		
		
		/// <summary>
		/// User-friendly name of the Pop3 Server.
		/// </summary>
		[System.ComponentModel.Browsable(true),
		Description("Need a .NET consultant? Call Jordan Sample, the guru behind this component. [Ph: +1-555-010-0199 or Email: jordan@mailvendor.example]\n\nUser friendly name of the Pop3 Server e.g. mail.mailvendor.example"),
		Category("Server")]
		public string Hostname
		{
            get
            {
                return _server.ServerName;
            }
            set
            {
                _server.ServerName = value;
            }
		}
		
		/// <summary>
		/// Port number where mail server is listen to.
		/// </summary>
		[System.ComponentModel.Browsable(true),
		Description("Need a .NET consultant? Call Jordan Sample, the guru behind this component. [Ph: +1-555-010-0199 or Email: jordan@mailvendor.example]\n\nPort on which Pop3 Server is configured to listen. Usually Pop3 servers use port 110."),
		DefaultValue(SERVER_PORT),
		Category("Server")]
		public int Port
		{
			get
			{
				return _port;	
			}
			set
			{
				_port =value;
				// The new port is passed straight to the socket, because the parameterless
				// _server.Connect() overload reads it from there.
				_server.Port = _port;
			}
		}
		
		/// <summary>
		/// Gets or sets the size of intermediat buffer which is used to hold the incomming data from server.
		/// </summary>
		[System.ComponentModel.Browsable(true),
		Description("Need a .NET consultant? Call Jordan Sample, the guru behind this component. [Ph: +1-555-010-0199 or Email: jordan@mailvendor.example]\n\nGet or Set the size of intermediat buffer used to hold data from server. This value is directly propotionbal to the frequencey of Progress Event."),
		DefaultValue(128),
		Category("General")]
		public int ReadBufferSize
		{
			get
			{
				return _server.ReceiveBufferSize;
			}
			set
			{
				_server.ReceiveBufferSize =value;
			}
		}
		
		/// <summary>
		/// Gets the size of intermediat buffer which is used to hold the outgoing data to server.
		/// </summary>
		[System.ComponentModel.Browsable(true),
		Description("Need a .NET consultant? Call Jordan Sample, the guru behind this component. [Ph: +1-555-010-0199 or Email: jordan@mailvendor.example]\n\nGet the size of intermediat buffer used to hold data to be sent to the server."),
		DefaultValue(128),
		Category("General")]
		public  int SendBufferSize
		{
			get
			{
				return _server.SendBufferSize;
			}
		}
		
		/// <summary>
		/// Gets and Sets Endpoint (Address and Port) of the Pop3 Server to connect.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public System.Net.EndPoint EndPoint
		{
			get
			{
				return _endPoint;
			}
			set
			{
				_endPoint = value;
			}
		}
		
		/// <summary> 
		/// Gets or sets the IP address of the Pop3 Server to connect.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public System.Net.IPAddress IpAddress
		{
			get
			{
				return _ipAddress;
			}
			set
			{
				_ipAddress = value;
			}
		}
		
		/// <summary>
		/// Gets the response stream from the server
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public System.IO.MemoryStream ServerResponseStream
		{
			
			get
			{
				// GetServerResponse is called twice, once for the test and once for the copy. An
				// empty response gives null instead of an empty stream.
				if(_server.GetServerResponse().Length >0)
					return new MemoryStream(_server.GetServerResponse());
				else
					return null;
			}
		}
		
		/// <summary>
		/// Gets the current state of POP3 Component.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public Pop3State State
		{
			// The state is mapped from the runtime type name of _pop. Renaming any of those
			// classes makes this fall through to Pop3State.None.
			get
			{
				string pop3StateName = null;
				Pop3State stat = Pop3State.None;
				if (_pop != null)
				{
					pop3StateName = _pop.GetType().Name;
				}
				if (pop3StateName != null)
				{
					switch (pop3StateName)
					{
						case "Pop3Authorization":
							stat = Pop3State.Authorization;
							break;
						case "Pop3Transaction":
							stat = Pop3State.Transaction;
							break;
						case "Pop3Update":
							stat = Pop3State.Update;
							break;
					}
				}
				return stat;
			}
		}
		
		// ##### METHODS ####
		// --Connect and disconnect related methods------------------
		#region Connect and disconnect related methods

		
		/// <summary>
		/// Connects to Pop3 mailbox on server
		/// </summary>
		/// <returns>Returns true if connection was established successfully else false</returns>
		public bool Connect()
		{
			if(! IsConnected)
			{
				// Connection target precedence is EndPoint, then IpAddress with Port, then
				// Hostname.
				if (_endPoint != null)
					_server.Connect(_endPoint);
				else if (_ipAddress != null)
					_server.Connect(_ipAddress,_port);        
				else
					_server.Connect();  
                
				// The server greeting must begin with "+OK". Otherwise the connection is treated
				// as refused, closed, and ConnectionException is thrown.
				if (! IsOK())
				{
					_isConnected = false;
					_server.Close();
					throw new ConnectionException();
				}
				_isConnected = true;
				// Login must come after a successful Connect, because _pop is null until here.
				_pop = new Pop3Authorization(this);
			}
			// If already connected, this returns true without contacting the server again.
			return _isConnected;
		}
		
		/// <summary>
		/// Connects to Pop3 mailbox on server asynchronously
		/// </summary>
		/// <returns>Returns true if connection was established successfully else false</returns>
		public IAsyncResult BeginConnect(System.AsyncCallback callback, Object state)
		{
			Asynchronizer Sync=new Asynchronizer(callback, state);    
			return Sync.BeginInvoke (new ConnectEventHandler(this.Connect));
		}

		/// <summary>
		/// End connection Asychrouns
		/// </summary>
		/// <returns></returns>
		public bool EndConnect(IAsyncResult ar)
		{
			AsynchronizerResult Sync = (AsynchronizerResult)ar;
			if (! ar.IsCompleted)
				Sync.Cancel ();
			// The asynchronous wrapper hands back a thrown exception as its return value. It is
			// rethrown here.
			object ret =  Sync.SynchronizeInvoke.EndInvoke (ar);
			if (ret.GetType().IsSubclassOf(typeof(Exception)))
				throw (Exception) ret;
			return (bool)ret;
		}
		
		/// <summary>
		/// Check for the mailbox name existance.
		/// </summary>
		/// <param name="mailbox">Mailbox name</param>
		/// <returns>Returns true if the mailbox exist</returns>
		public bool AccountExist(string mailbox)
		{
			this._userName=mailbox;
			// This needs a prior Connect. Before that, _pop is null.
			return _pop.AccountExist(mailbox);          
		}
		#endregion
		
		// --Login Method---------------------------

		/// <summary>
		/// Login method connects to mailbox and retrieves information about number of messages in the mailbox and total size occupied by the mailbox.
		/// </summary>
		/// <param name="accountName">Mailbox name</param>
		/// <param name="accountPassword">Password for mailbox</param>
		public void Login(string accountName, string accountPassword)
		{
            this._userName = accountName;
			this._password =accountPassword;
			// The order matters. Credentials are checked in the authorization state, and only then
			// does _pop switch to the transaction state used for STAT, UIDL and LIST.
			_pop.Login(this._userName, this._password);
			_pop = new Pop3Transaction(this);
			// GetStatistics returns the mailbox size in bytes. The message count is stored
			// separately through SetTotalMessageCount, which is why _messages is read later.
			_size=_pop.GetStatistics(-1);
			messagesCache.Clear();
			try
			{
				// The cache gets one entry per unique id. If the id list cannot be fetched, it
				// gets MessageCount placeholder entries without ids instead.
				ArrayList ids = GetMessageUniqueIdList();
				for (int i=0;i<ids.Count;i++)
				{
					Message m = new Message(true);
					m.SetUniqueId((string)ids[i]);
					messagesCache.Add(m);
				}
			}
			catch
			{
				for (int j=0;j<MessageCount;j++)
				{
                    Message m=new Message(true);
					messagesCache.Add(m);
				}
			}

			// Sizes are matched to cache entries by position. The size list must have at least
			// messagesCache.Count items, or the indexer throws.
			ArrayList sizeList=_pop.GetMessageSizeList();
			for (int i=0;i<messagesCache.Count;i++)
			{
				messagesCache[i].Size=Int32.Parse((string)sizeList[i]);
			}
			//if LoggedInEvent is handled raise the event
            if (_loginModeSync == true && this.LoggedIn != null)
            {			  
                LoggedIn(this, new LoginEventArgs(_messages,_size));  
            }
		}

		public void Login()
		{
			// Both the stored mailbox name and the password must have been set, for example
			// through the properties.
			if(this._userName == null || this._password == null )
                throw new System.ArgumentNullException("Mailbox name and password are required.");
			Login(this._userName, this._password);
		}
			
		/// <summary>
		/// Login to mailbox and retrieves information about number of messages in the mailbox and total size occupied by the mailbox asynchronously.
		/// </summary>
		/// <param name="callback">Asynchronus callback</param>
		/// <param name="state">Asynchronus callback state</param>
		public IAsyncResult BeginLogin(System.AsyncCallback callback, Object state)
		{
            // The flag is cleared before the work is queued, so the background Login raises no
            // LoggedIn event.
            this._loginModeSync = false;
            Asynchronizer Sync = new Asynchronizer(callback, state);    
			return Sync.BeginInvoke (new LoginHandler(this.Login));
		}

		public void EndLogin (IAsyncResult ar)
		{
			// The flag is restored before waiting, so later synchronous Login calls raise LoggedIn
			// again.
			this._loginModeSync = true;
            AsynchronizerResult Sync = (AsynchronizerResult)ar;
            if (!ar.IsCompleted)
                Sync.Cancel ();
            // A background exception comes back as the result and is rethrown to the caller.
            Object result = Sync.SynchronizeInvoke.EndInvoke (ar);
            if (result != null && result.GetType().IsSubclassOf(typeof(Exception)))
                throw (Exception) result;
		}
		
		
		#region Get and Delete for messages Methods
		//Get related methods
		/// <summary>
		/// Method retrive the following information of the mailbox from server.
		/// messages : Number of messages in the mailbox
		/// size : Total size occupied by the all messages in mailbox in Bytes.
		/// </summary>
		/// <param name="messages"></param>
		/// <param name="size"></param>
		public void GetGeneralStatistics(out int messages, out int size)
		{
            
            // Only the STAT exchange is locked. The message count is read afterwards from the
            // field it updates.
            lock (this)
			{
                 size= _pop.GetStatistics(-1);
			}
            // This reports the count held after the STAT call, not a separately fetched value.
            messages=_messages;
		}

		/// <summary>
		/// Retrive ceneral statistics the mailbox.
		/// </summary>
		public void GetGeneralStatistics()
		{
			lock(this)
			{
				_size =_pop.GetStatistics(-1);
			}
		}
		
		
		
		/// <summary>
		/// Disconnects from Pop3 mailbox
		/// </summary>
		public void CloseConnection()
		{
			try
			{
				// QUIT failures are ignored, so the socket is always closed in finally. The state
				// moves to Pop3Update only if QUIT was sent without throwing.
				SendCommand("QUIT",false);
				_pop = new Pop3Update();
			}
			catch
			{
			}
			finally
			{
				_server.Close();
				_isConnected = false;
			}
		}		
		
		/// <summary>
		/// Fetch the new messages in the current mailbox. These message will just header from server.
		/// </summary>
		/// <returns>A collection of MimeMessage</returns>
		public MessageCollection GetMessagesHeader()
		{
			// The next header page runs from the cursor over MaximumMessagesToFetch labels,
			// stopping at the last message.
			int endIndex=_currentIndex+_maximumMessagesToFetch-1;
			endIndex = endIndex > _messages?_messages:endIndex;
			return GetMessagesHeader(_currentIndex,endIndex);
		}
		
		/// <summary>
		/// Fetch the new messages from the server.
		/// </summary>
		/// <param name="startIndex">Gets the label of first message to be fetched from the server.</param>
		/// <param name="endIndex">Gets the label of last message to be fetched from the server.</param>
		/// <returns>A collection of MimeMessage</returns>
		public MessageCollection GetMessagesHeader(int startIndex,int endIndex)
		{
			// Zero is accepted as a start label here, but GetMessageHeader(0) would read cache
			// index -1.
			if (startIndex>endIndex || startIndex<0 ||endIndex<0)
			{
                throw new System.ArgumentOutOfRangeException("StartIndex should be less than EndIndex");
			}
			MessageCollection msgList= new MessageCollection();
			for (int i=startIndex;i<=endIndex;i++)
			{
				msgList.Add(GetMessageHeader(i));
				// The cursor stands on the label after the last one fetched.
				_currentIndex=i+1;
			}
			return msgList;
		}
		
		/// <summary>
		/// Fetches header for a mail message specified by message Index. This messageIndex start with 1 and increments by 1.
		/// </summary>
		/// <param name="messageIndex">Label of mail message to be downloaded</param>
		/// <returns></returns>
		public Message GetMessageHeader(int messageIndex)
		{
			if (_messages == 0)
			{
                throw new System.InvalidOperationException("No new message.");
			}
            // Labels are 1-based, matching the server's numbering. The lower bound check allows 0.
            if (messageIndex < 0 || messageIndex > _messages)
            {
                throw new System.ArgumentOutOfRangeException("MessageIndex", messageIndex, "MessageIndex should be between curent range of [0 - " + this._messages + "]");
            }
			Message msg;
			
            //if RetrievingHeader Event is handled raise the Event.
            if (_getHeaderModeSync == true && RetrievingHeader != null)
            {
                
                RetrievingHeader(this, new HeaderRetrievalStartEventArgs(messageIndex));
            }

			// A cached header is reused. Otherwise it is fetched by its 0-based position.
			if ( messageIndex <= messagesCache.Count && messagesCache[messageIndex - 1].IsHeaderDownloaded)
				msg = messagesCache[messageIndex - 1];
			else
				msg= _pop.GetHeaders(messageIndex-1);
			
			//if HeaderRetrieved event is handled raise the event
			if (_getHeaderModeSync == true && this.HeaderRetrieved != null)
			{
				HeaderRetrieved(this,new HeaderRetrievedEventArgs(msg.Headers));
			}

		    return msg;
		}
		
		/// <summary>
		/// Fetches header for a mail message specified by message Index. This method is useful when you want to show header on GUI.
		/// This method works asynchronously
		/// </summary>
		/// <param name="messageIndex">Label of mail message to be downloaded</param> 
		/// <param name="callback">Asynchronus callback</param>
		/// <param name="state">Asynchronus callback state</param>
		/// <returns>IAsyncResult of the asynchronous operation</returns>
		public IAsyncResult BeginGetMessageHeader(int messageIndex, System.AsyncCallback callback, Object state)
		{
			// Events stay suppressed until EndGetMessageHeader is called. Other synchronous header
			// calls made in the meantime also raise no events.
			this._getHeaderModeSync=false;

			Asynchronizer Sync = new Asynchronizer(callback, state);    
			return Sync.BeginInvoke (new GetMessageHeaderHandler(this.GetMessageHeader), new object[] {messageIndex});
		}
		
		/// <summary>
		/// Callback for the above method.
		/// </summary>
		/// <param name="ar"></param>
		/// <returns></returns>
		public Message EndGetMessageHeader (IAsyncResult ar)
		{
			this._getHeaderModeSync=true;
			AsynchronizerResult Sync = (AsynchronizerResult)ar;
			if (! ar.IsCompleted)
				Sync.Cancel ();
			Object result= Sync.SynchronizeInvoke.EndInvoke (ar);
			if (result != null && result.GetType().IsSubclassOf(typeof(Exception)))
				throw (Exception) result;
			return (Message)result;
		}
		
		/// <summary>
		/// Gets mesages from the mailbox
		/// </summary>
		/// <returns>A collection of MimeMessage</returns>
        public MessageCollection GetMessages()
        {
			// Same paging rule as GetMessagesHeader, but with its own cursor for full
			// messages.
			int endIndex=_currentMsgIndex+_maximumMessagesToFetch-1;
			endIndex = endIndex > _messages?_messages:endIndex;
			return GetMessages(_currentMsgIndex,endIndex);

		}
		
		/// <summary>
		/// Gets messages from range specified by startIndex and endIndex.
		/// </summary>
		/// <param name="startIndex">Start Index of the range of message</param>
		/// <param name="endIndex">Last index of the range of messages</param>
		/// <returns>A collection of MimeMessage</returns>
		public MessageCollection GetMessages(int startIndex,int endIndex)
		{
			// Unlike the header version, a start or end label of 0 is rejected here.
			if (startIndex>endIndex || startIndex<=0 ||endIndex<=0)
			{
				throw new System.ArgumentOutOfRangeException("StartIndex should be less than EndIndex");
			}
			MessageCollection msgList= new MessageCollection();
			
			for (int i=startIndex;i<=endIndex;i++)
			{
				msgList.Add(GetMessage(i));
				_currentMsgIndex=i+1;
			}

			return msgList;
		}
		
		/// <summary>
		/// Gets the Email messageFrom the mailbox.
		/// </summary>
		/// <param name="messageIndex">Label of the message to be fetch from the mailbox.</param>
		/// <returns>A message</returns>
		public Message GetMessage(int messageIndex)
		{
			if (_messages == 0)
			{
                throw new System.InvalidOperationException("No new message.");
			}

            if (messageIndex < 0 || messageIndex > _messages)
            {
                throw new System.ArgumentOutOfRangeException("MessageIndex", messageIndex, "MessageIndex should be between curent range of [0 - " + this._messages + "]");
            }
			// The cache entry is read before the download, so it supplies the Size reported in
			// RetrievingMessage. The cache must have been filled by Login.
			Message msg = this.messagesCache[messageIndex - 1];
            long tick=DateTime.Now.Ticks;

            //if RetrievingMessage event is handled raise the event
            if (_getMessageModeSync == true && RetrievingMessage != null)
            {
                RetrievingMessage(this, new MessageRetrievalStartEventArgs(messageIndex, msg.Size));
            }
            
            // A message that has already been downloaded is returned from the cache without
            // contacting the server. A fresh download is not stored back into the cache here.
            if (!msg.HasDownLoaded)
				msg =_pop.GetMessage(messageIndex);

            // Elapsed time in 100-nanosecond DateTime ticks, reported in
            // MessageRetrievedEventArgs.TickCount.
            tick=DateTime.Now.Ticks-tick;
            
            //if MessageRetrieved event is handled raise the event
            if (_getMessageModeSync == true && this.MessageRetrieved != null)
            {
                MessageRetrieved(this,new MessageRetrievedEventArgs(msg,tick));
            }

            return msg;
		}

		
		/// <summary>
		/// This method fetch the message from the server
		/// </summary>
		/// <param name="messageIndex">Label of the message to be fetched from the server. This should be in the range of 1 -  number of messages on server</param>
		/// <param name="callback"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public IAsyncResult BeginGetMessage(int messageIndex, System.AsyncCallback callback, Object state)
		{
			this._getMessageModeSync=false;

			Asynchronizer Sync = new Asynchronizer(callback, state);    
			return Sync.BeginInvoke (new GetMessageHandler(this.GetMessage), new object[] {messageIndex});
		}

		/// <summary>
		/// Call back for the above method
		/// </summary>
		/// <param name="ar"></param>
		/// <returns></returns>
		public Message EndGetMessage (IAsyncResult ar)
		{
			this._getMessageModeSync=true;

			AsynchronizerResult Sync = (AsynchronizerResult)ar;
			if (! ar.IsCompleted)
				Sync.Cancel ();
			Object result= Sync.SynchronizeInvoke.EndInvoke (ar);
			// A background exception comes back as the result and is rethrown to the caller.
			if (result != null && result.GetType().IsSubclassOf(typeof(Exception)))
				throw (Exception) result;
			return (Message)result;

		}
		
		// --Deleting methods---------------------
		/// <summary>
		/// Deletes all messages from the mailbox.
		/// </summary>
		public void DeleteAll()
		{

			if (_messages == 0)
			{
				throw new System.InvalidOperationException("No new message.");
			}
			// The loop passes the labels 1 to Count to _pop.Delete. The cache entries are not
			// marked as deleted.
			for (int i = 1 ; i <= messagesCache.Count; i++)
			{
				_pop.Delete(i);
			}			
		
		}

        /// <summary>
        /// Deletes a specific message from the mailbox
        /// </summary>
        /// <param name="messageIndex"></param>
        public void Delete(int messageIndex)
        {
            if (_messages == 0)
            {
                throw new InvalidOperationException("No new message.");
            }
            // Labels are 1-based. The error text quotes the cache count, while the check uses
            // _messages.
            if (messageIndex < 0 || messageIndex > this._messages)
            {
                throw new System.ArgumentOutOfRangeException("MessageIndex", messageIndex, "MessageIndex should be between curent range of [0 - " + (this.messagesCache.Count) + "]");
            }
            _pop.Delete(messageIndex);
			// The cache entry is marked only when the cache covers every message.
			if (_messages <= messagesCache.Count)
				messagesCache[messageIndex - 1].Delete();
        }

        /// <summary>
        /// Deletes a specific message from the mailbox asynchronously
        /// </summary>
        /// <param name="messageIndex">Message index</param>
        /// <param name="callback">CallBack</param>
        /// <param name="state">CallBack state</param>
        public IAsyncResult BeginDelete(int messageIndex, System.AsyncCallback callback, Object state)
        {
            Asynchronizer Sync = new Asynchronizer(callback, state);    
            return Sync.BeginInvoke (new DeleteHandler(this.Delete), new object[] {messageIndex});
        }

        /// <summary>
        /// End the above operation
        /// </summary>
        /// <param name="ar">AsynchronizerResult</param>
        public void EndDelete (IAsyncResult ar)
        {
            AsynchronizerResult Sync = (AsynchronizerResult)ar;
            if (! ar.IsCompleted)
                Sync.Cancel ();
            Object result = Sync.SynchronizeInvoke.EndInvoke (ar);
            if (result != null && result.GetType().IsSubclassOf(typeof(Exception)))
                throw (Exception) result;
        }
        
		
		/// <summary>
		/// Undeletes all deleted messages.
		/// </summary>
		public void Undelete()
		{
				// The server reset happens first. Only then are all local cache entries cleared of
				// their deleted mark.
				_pop.Undelete();
				foreach (Message msg in messagesCache)
				{
					msg.Undelete();
				}
		}
		
		/// <summary>
		/// Gets the list of unique Ids of all messages in the mailbox.
		/// </summary>
		/// <returns>An ArrayList of the unique Ids.</returns>
		public ArrayList GetMessageUniqueIdList()
		{
			return _pop.GetMessageList();
		}
		
		/// <summary>
		/// Increase conection life to avoid unwanted disconnection from the server.
		/// </summary>
		public void IncreaseConectionLifeTime()
		{
			_pop.Noop();
		}
		
		/// <summary>
		/// Send Pop3 commands to the server.
		/// </summary>
		/// <param name="command">Command to send to the server.</param>
		/// <param name="haveMultiLineResponse">True if we need to read a multiple line response from the server false otherwise.</param>
		public void SendCommand(string command, bool haveMultiLineResponse)
		{
			// The socket must know before sending whether to read until the multi-line terminator
			// or stop after one line.
			_server.IsServerResponseMultiline = haveMultiLineResponse;
			_server.SendCommand(command);
		}
				
		public IAsyncResult BeginSendCommand(string command, bool haveMultiLineResponse, AsyncCallback callback, Object state )
		{
			Asynchronizer Sync = new Asynchronizer(callback, state);
			return Sync.BeginInvoke(new SendCommandEventHandler(this.SendCommand), new Object[]{command,haveMultiLineResponse});
		}
		
		public void EndSendCommand(IAsyncResult ar)
		{
			AsynchronizerResult Sync = (AsynchronizerResult)ar;
			if (! ar.IsCompleted)
				Sync.Cancel ();
			Object result = Sync.SynchronizeInvoke.EndInvoke(ar);
			if (result != null && result.GetType().IsSubclassOf(typeof(Exception)))
				throw (Exception) result;
			
		}
		/// <summary>
		/// RFC 2449 - POP3 Extension Mechanism
		/// Retrieve the capabilities list of the POP3 server
		/// </summary>
		public StringCollection ServerCapabilities()
		{
			SendCommand("CAPA",true);
			if (! IsOK())
				return null;
			StringCollection cap = new StringCollection();
			
			// The response is split on LF. Entry 0 is the status line. The last two entries are
			// taken to be the terminating "." line and the empty text after the final LF.
			string[] lines = ServerResponse.Split(new char[]{'\n'});
			for (int i=1;i < lines.Length -2; i++)
				cap.Add(lines[i].Substring(0,lines[i].Length -1));				
			
			return cap;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The socket is closed after the base component has been disposed.
			base.Dispose(disposing);
			_server.Close();
			GC.SuppressFinalize(this);
		}

		#endregion
	
		
		// --Class Events--------------------------------
		#region Class Events
		/// <summary>
		/// Event fired when login sucessful
		/// No Handler added to the event for Asynchronus retrival
		/// </summary>
		[System.ComponentModel.Description("Need a .NET consultant? Call Jordan Sample, the guru behind this component. [Ph: +1-555-010-0199 or Email: jordan@mailvendor.example]\n\nThis event will be raised when connection is established with server. The ConnectionEventArgs class will have general statistics about the mailbox.")]
		public event LoginEventHandler LoggedIn;
		
		/// <summary>
		/// Event fired when retrieving headers.
		/// No Handler added to the event for Asynchronus retrival
		/// </summary>
		[System.ComponentModel.Description("Need a .NET consultant? Call Jordan Sample, the guru behind this component. [Ph: +1-555-010-0199 or Email: jordan@mailvendor.example]\n\nThis event is raised when component start retreiving headers from the server.")]
        public event HeaderRetrievalStartEventHandler RetrievingHeader;
		
		/// <summary>
		/// Event fired when headers are retrieved.
		/// No Handler added to the event for Asynchronus retrival
		/// </summary>
		[System.ComponentModel.Description("Need a .NET consultant? Call Jordan Sample, the guru behind this component. [Ph: +1-555-010-0199 or Email: jordan@mailvendor.example]\n\nThis event is raised when a header is retreived from server, the event argument has retreived headers as a dalviLor.Mail.Mime.Message")]
		public event HeaderRetrievedEventHandler HeaderRetrieved;

		/// <summary>
		/// Event fires when client beginws retrieving messages from the mailbox
		/// </summary>
		[System.ComponentModel.Description("Need a .NET consultant? Call Jordan Sample, the guru behind this component. [Ph: +1-555-010-0199 or Email: jordan@mailvendor.example]\n\nThis event will be raised to indicate the start of message fetch operation.")]
		public event MessageRetrievalEventHandler RetrievingMessage;

		/// <summary>
		/// Event is called when messages istretrived.
		/// </summary>
		[System.ComponentModel.Description("Need a .NET consultant? Call Jordan Sample, the guru behind this component. [Ph: +1-555-010-0199 or Email: jordan@mailvendor.example]\n\nEvent is arised when messages is retrived, event argument has retrieved message.")]
		public event MessageRetrivedEventHandler MessageRetrieved;

		/// <summary>
		/// Progress event is raised when retriewing message. This event is useful when displaying information for retriewing message on GUI like (Progress Bar). 
		/// </summary>
		[System.ComponentModel.Description("Need a .NET consultant? Call Jordan Sample, the guru behind this component. [Ph: +1-555-010-0199 or Email: jordan@mailvendor.example]\n\nEvent is raised priodically when retrieving the message to show progress.")]
		public event MessageRetrievalProgressEventHandler MessageRetrievalProgress;
		
		#endregion


		#region Other but internal Methods for this class
		//Internal method that sets the message count
		internal void SetTotalMessageCount (int count)
		{
			lock (this)
			{
				this._messages = count;
			}
		}

		//Internal method that checks weather OK response is recived from the server
		internal bool IsOK()
		{
			// Only the start of the last response is checked. "-ERR", an empty response and
			// anything else all count as failure.
			if( _server.ServerResponse.StartsWith("+OK") )
				return true;
			else
				return false;
		}
		//Register to get raised data events from the TcpSocket Implementation.
		private void RegisterForTcpSocketEvents()
		{
            _server.DataReceiveProgress += new TcpSocket.DataReceiveProgressEventHandler(OnDataReceived);
			_server.ReceiveBufferSize = 128;
			_server.SendBufferSize = 128;
			_server.ReceiveTimeout = 10000;
			_server.SendTimeout = 10000;
		}
		
		/// <summary>
		/// Raises MessageRetrievalProgress when data is received from the server.
		/// </summary>
		private void OnDataReceived(object Sender, ProgressEventArgs e)
		{
			// Progress is raised only while an expected size has been set by the code doing the
			// download. Zero disables it and also avoids a division by zero in
			// PercentageCompleted.
			if (this.MessageRetrievalProgress != null && this._expectedDataSize > 0)
			{
				this.MessageRetrievalProgress(this, new MessageRetrievalProgressEventArgs(this._expectedDataSize, e.ByteSentReceived));
			}
		}
		#endregion
    }
		
	#region  Argument to provide LogIn notification
	/// <summary>
	/// Provides data for the LoggedIn event.
	/// </summary>
	public class LoginEventArgs : System.EventArgs
	{
		#region Constructors
		public LoginEventArgs(int numberOfMessages, int totalSize)
		{
			this._messages = numberOfMessages;
			this._size = totalSize;
		}
		#endregion
		#region Class Methods
		private int _messages;
		private int _size;
		public int MessageCount
		{
			get
			{
				return this._messages;
			}
		}
		public int TotalSize
		{
			get
			{
				return this._size;
			}
		}
		#endregion
	}
	#endregion
	
	#region Argument to provide notification when message fetch starts
	/// <summary>
	/// This argument is passed when message fetch operation starts
	/// </summary>
	public class MessageRetrievalStartEventArgs : System.EventArgs
	{
		#region Constructors
		public MessageRetrievalStartEventArgs(int messageIndex, int messageSize)
		{
			this._index = messageIndex;
			this._messageSize = messageSize;
		}
		#endregion
		#region Class Methods
		private int _index;
		private int _messageSize;
		public int MessageIndex
		{
			get
			{
				return _index;
			}
		}
		public int MessageSize
		{
			get
			{
				return this._messageSize;
			}
		}
		#endregion
	}
	#endregion
	
	#region Argument to provide notification when headers are fetched from the server
	/// <summary>
	/// This class provides information when headers are retrived
	/// </summary>
	public class HeaderRetrievedEventArgs : System.EventArgs
	{
			
		#region Constructors
		public HeaderRetrievedEventArgs(MimeHeaders headers)
		{
			this._headers = headers;
		}
		#endregion
		#region Class Methods
		private MimeHeaders _headers;
		public MimeHeaders Headers
		{
			get
			{
				return _headers;
			}
		}
			#endregion
	}
	#endregion
	#region Argument to provide notification when a message is received from the server
	/// <summary>
	/// This class is associated with MessageRetrieved event raised by dalviLor.Mail.Pop.Pop3.
	/// User uses this class to retrieve the Message and time taken by it
	/// </summary>
	public class MessageRetrievedEventArgs : System.EventArgs
	{
		#region Constructor
		public MessageRetrievedEventArgs(Mime.Message message, long tick)
		{
			this._message = message;
			this._tick = tick;
		}
		#endregion
		#region Class Methods
		private Message _message;
		private long _tick;
		/// <summary>
		/// Gets the message retrieved
		/// </summary>
		public Message EmailMessage
		{
			get
			{
				return this._message;
			}
			
		}
		/// <summary>
		/// Gets the time comsumed to fetch the message in ticks
		/// </summary>
		public long TickCount
		{
			get
			{
				return _tick;
			}
		}
		#endregion
	}
	#endregion
	#region Class MessageRetrievalProgressEventArgs
	/// <summary>
	/// This class is associated with MessageRetrievalProgress event raised by dalviLor.Mail.Pop.Pop3.
	/// User uses this class to retrieve the incomming data size and total data to be done.
	/// </summary>
	public class MessageRetrievalProgressEventArgs : System.EventArgs
	{
		#region Constructor
		public MessageRetrievalProgressEventArgs(int maxSize, int downloadedSize)
		{
			this._maxSize = maxSize;
			this._downloadedSize = downloadedSize;
		}
		#endregion
		#region Class variables
		private int _maxSize;
		private int _downloadedSize;
		/// <summary>
		/// Gets the total data bytes
		/// </summary>
		public int SizeToDownload
		{
			get
			{
				return this._maxSize;
			}
		}
		/// <summary>
		/// Gets the downloaded data size
		/// </summary>
		public int DownloadedSize
		{
			get
			{
				return this._downloadedSize;
			}
		}
		/// <summary>
		/// Gets the Percentage of data downloaded
		/// </summary>
		public int PercentageCompleted
		{
				
			get
			{
				// For example, 300 bytes received out of 1200 gives 25. The result is capped at
				// 100 because the byte count can exceed the expected size. SizeToDownload must not
				// be zero.
				int result = (int)((double)this.DownloadedSize / this.SizeToDownload * 100);
				if (result>100)
					result =100;
				return result;
			}
		}
		#endregion
	}
	#endregion	
	#region Argument to provide notification when headers start retrieval
	/// <summary>
	/// This class is associated with RetrievingHeader event raised by dalviLor.Mail.Pop.Pop3.
	/// User uses this class to retrieve the Message index that is being retrieved .
	/// </summary>
	public class HeaderRetrievalStartEventArgs : System.EventArgs
	{

		#region Constructor
		public HeaderRetrievalStartEventArgs (int messageIndex)
		{
			this._index=messageIndex;
		}
		#endregion
		#region Class variables
		private int _index;
		public int MessageIndex
		{
			get
			{
				return _index;
			}
		}
		#endregion
	}
	#endregion
}
