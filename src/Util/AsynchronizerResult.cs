namespace dalviLor.Mail.Util
{
	using System;
	using System.Reflection;
	using System.Threading;

	/// <summary>
	/// The IAsyncResult of a call that an Asynchronizer runs.
	/// </summary>
	public class AsynchronizerResult : IAsyncResult
	{
		private Asynchronizer _asynchronizer;
		private Delegate _method;
		private object[] _args;
		private AsyncCallback _callback;
		private object _state;
		private ManualResetEvent _waitHandle = new ManualResetEvent(false);
		private Thread _thread;
		private bool _isCompleted;
		private object _returnValue;

		internal AsynchronizerResult(Asynchronizer asynchronizer, Delegate method, object[] args, AsyncCallback callback, object state)
		{
			_asynchronizer = asynchronizer;
			_method = method;
			_args = args;
			_callback = callback;
			_state = state;
		}

		/// <summary>
		/// Gets the state given to the Begin method.
		/// </summary>
		public object AsyncState
		{
			get
			{
				return _state;
			}
		}

		/// <summary>
		/// Gets the handle that is set when the call has ended.
		/// </summary>
		public WaitHandle AsyncWaitHandle
		{
			get
			{
				return _waitHandle;
			}
		}

		/// <summary>
		/// Gets whether the call has ended.
		/// </summary>
		public bool IsCompleted
		{
			get
			{
				return _isCompleted;
			}
		}

		/// <summary>
		/// Always false: the call runs on another thread.
		/// </summary>
		public bool CompletedSynchronously
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the Asynchronizer that runs the call.
		/// </summary>
		public Asynchronizer SynchronizeInvoke
		{
			get
			{
				return _asynchronizer;
			}
		}

		internal object ReturnValue
		{
			get
			{
				return _returnValue;
			}
		}

		/// <summary>
		/// Stops the call if it has not ended.
		/// </summary>
		public void Cancel()
		{
			if (! _isCompleted)
				_thread.Abort();
		}

		internal void Start()
		{
			_thread = new Thread(new ThreadStart(Run));
			_thread.IsBackground = true;
			_thread.Start();
		}

		private void Run()
		{
			try
			{
				try
				{
					_returnValue = _method.DynamicInvoke(_args);
				}
				catch (TargetInvocationException ex)
				{
					_returnValue = ex.InnerException;
				}
			}
			catch (ThreadAbortException ex)
			{
				// the call was cancelled
				_returnValue = ex;
				Thread.ResetAbort();
			}
			finally
			{
				_isCompleted = true;
				_waitHandle.Set();
			}
			if (_callback != null)
				_callback(this);
		}
	}
}
