namespace dalviLor.Mail.Util
{
	using System;

	/// <summary>
	/// Runs a delegate on another thread, for the Begin and End methods of an asynchronous call.
	/// </summary>
	public class Asynchronizer
	{
		private AsyncCallback _callback;
		private object _state;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="callback">Called when the call has ended; may be null.</param>
		/// <param name="state">The AsyncState of the call.</param>
		public Asynchronizer(AsyncCallback callback, object state)
		{
			_callback = callback;
			_state = state;
		}

		/// <summary>
		/// Starts the delegate with the arguments on another thread.
		/// </summary>
		public IAsyncResult BeginInvoke(Delegate method, params object[] args)
		{
			AsynchronizerResult result = new AsynchronizerResult(this, method, args, _callback, _state);
			result.Start();
			return result;
		}

		/// <summary>
		/// Waits for the call to end and returns its return value, or the exception that it threw.
		/// </summary>
		public object EndInvoke(IAsyncResult result)
		{
			result.AsyncWaitHandle.WaitOne();
			return ((AsynchronizerResult)result).ReturnValue;
		}
	}
}
