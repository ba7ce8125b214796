/*
 * Defines what a custom file header payload provides: a type tag, a byte length, and conversion to
 * and from bytes. EMPTY is a shared instance whose payload is empty.
 */
namespace MINOZA.FileFormats.LFS
{
	public abstract class DTCustomFileHeader
	{
		/// <summary>
		/// EmptyCustomFileHeader has no fields, so one instance serves every caller.
		/// </summary>
		public static DTCustomFileHeader EMPTY = new EmptyCustomFileHeader();

		public abstract DT_PAYLOAD_TYPE GetPayloadType();
		public abstract int GetPayloadLength();
		public abstract byte[] GetBytes();
		public abstract void Parse(byte[] data);
	}

	/// <summary>
	/// Reports type NONE with a zero-length payload and ignores any input to Parse.
	/// </summary>
	internal class EmptyCustomFileHeader : DTCustomFileHeader
	{
		public override byte[] GetBytes()
		{
			return new byte[0];
		}

		public override int GetPayloadLength()
		{
			return 0;
		}

		public override DT_PAYLOAD_TYPE GetPayloadType()
		{
			return DT_PAYLOAD_TYPE.NONE;
		}

		public override void Parse(byte[] data)
		{
		}
	}
}
