/*
 * Checks that Base64Encoder decodes its own output even when line breaks are inserted, and that it
 * rejects text that is not Base64.
 */
namespace dalviLor.Mail.Tests
{
	using System;
	using System.Text;
	using dalviLor.Mail.Mime;
	using Xunit;

	public class Base64EncoderTests
	{
		[Fact]
		public void DecodeGivesBackWhatEncodeGaveWithCrlfsInside()
		{
			IEncoder encoder = new Base64Encoder();
			byte[] data = new byte[100];
			for (int i = 0; i < data.Length; i++)
				data[i] = (byte)(i * 7);
			string encoded = Encoding.ASCII.GetString(encoder.Encode(data));
			// The 100 bytes encode to 136 characters; CRLF is inserted after character 76 and at
			// the end.
			encoded = encoded.Substring(0, 76) + "\r\n" + encoded.Substring(76) + "\r\n";
			Assert.Equal(data, encoder.Decode(Encoding.ASCII.GetBytes(encoded)));
		}

		[Fact]
		public void DecodeOfTextThatIsNotBase64Throws()
		{
			byte[] data = Encoding.ASCII.GetBytes("abc");
			// "abc" is three characters, which is not a whole group of four.
			Assert.Throws<FormatException>(delegate { new Base64Encoder().Decode(data); });
		}
	}
}
