namespace dalviLor.Mail.Mime
{
	using System;

	/// <summary>
	/// A transfer encoding of message data.
	/// </summary>
	public interface IEncoder
	{
		/// <summary>
		/// Encodes the data.
		/// </summary>
		byte[] Encode(byte[] data);

		/// <summary>
		/// Decodes the data.
		/// </summary>
		byte[] Decode(byte[] data);

		/// <summary>
		/// Gets the name of the encoding.
		/// </summary>
		string EncodingName
		{
			get;
		}
	}
}
