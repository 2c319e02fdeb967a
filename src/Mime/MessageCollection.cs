namespace dalviLor.Mail.Mime
{
	using System;
	using System.Collections;

	/// <summary>
	/// A collection of Message.
	/// </summary>
	[Serializable()]
	public class MessageCollection : CollectionBase
	{
		/// <summary>
		/// Adds the message and returns its index.
		/// </summary>
		public int Add(Message message)
		{
			return List.Add(message);
		}

		/// <summary>
		/// Gets the message at the index.
		/// </summary>
		public Message this[int index]
		{
			get
			{
				return (Message)List[index];
			}
		}
	}
}
