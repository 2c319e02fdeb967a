namespace dalviLor.Mail.Mime
{
    using System;
    using System.Text;
	/// <summary>
	/// Summary description for Base64Encoder.
	/// </summary>
	/// 
	[Serializable()]
    public class Base64Encoder : IEncoder
    {
        public Base64Encoder()
        {
        }
        
		//Encoding
		public byte[] Encode(byte[] data)
		{
			return Encoding.Default.GetBytes(Convert.ToBase64String(data));
		}
		
		public byte[] Decode(byte[] data)
		{
			try
			{
				StringBuilder encodedData = new StringBuilder();
				//strip the CRLFs
				for (int i=0; i<data.Length; i++)
				{
					// Keeps only characters from the Base64 alphabet, which drops CR, LF and any
					// other noise. The range '/' to '9' covers '/' and the digits, and also lets
					// ':' through.
					if ((data[i] >= '/' && data[i] <= '9') || (data[i] >= 'A' && data[i] <= 'Z') || (data[i] >= 'a' && data[i] <= 'z') || data[i] == '=' || data[i] == '+')  
						encodedData.Append((char)(data[i]));
				}
				//finally decode the data
				return Convert.FromBase64String(encodedData.ToString());
			}
			catch(Exception ex)
			{
				// Malformed input is reported and thrown on to the caller as a FormatException.
				Console.WriteLine(ex.Message);
				throw;
			}
		}
        
        public string EncodingName
        {
            get
			{
				return "Base64";
			}
        }
    }
}
