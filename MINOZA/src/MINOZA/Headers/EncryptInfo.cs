namespace MINOZA.Headers
{
	/// <summary>
	/// What FileFormat.EncryptFile needs: the cipher (AlgorithmID, and AlgorithmMethod, the
	/// ShiftSEAL method), the 32-character key, the plain Source, the Target to write, the payload
	/// to put in the header (or null) and the block size to write in.
	/// </summary>
	public class EncryptInfo
	{
		public int AlgorithmID = 0;
		public int AlgorithmMethod = 0;
		public string PrivateKey;
		public string Source;
		public string Target;
		public DTCustomPayload Header;
		public int BlockSize = 4096;
	}
}
