using System.IO;
using MINOZA.FileFormats.LFS;

namespace MINOZA.Headers
{
	/// <summary>
	/// The payload of a DT file header: the LFS DTCustomFileHeader, serialized through Write and
	/// Read, which each kind extends.
	/// </summary>
	public abstract class DTCustomPayload : DTCustomFileHeader
	{
		protected abstract void Write(BinaryWriter bw);
		protected abstract void Read(BinaryReader br);

		public override byte[] GetBytes()
		{
			MemoryStream ms = new MemoryStream();
			Write(new BinaryWriter(ms));
			return ms.ToArray();
		}

		public override int GetPayloadLength()
		{
			return GetBytes().Length;
		}

		public override void Parse(byte[] data)
		{
			Read(new BinaryReader(new MemoryStream(data)));
		}
	}

	/// <summary>
	/// A payload whose layout this library does not read (control objects, DSD, MOSS, DMP): its
	/// kind and bytes are kept as they are.
	/// </summary>
	internal class DTRawPayload : DTCustomPayload
	{
		private DT_PAYLOAD_TYPE mType;
		private byte[] mData = new byte[0];

		public DTRawPayload(DT_PAYLOAD_TYPE type)
		{
			mType = type;
		}

		public override DT_PAYLOAD_TYPE GetPayloadType()
		{
			return mType;
		}

		protected override void Write(BinaryWriter bw)
		{
			bw.Write(mData);
		}

		protected override void Read(BinaryReader br)
		{
			mData = br.ReadBytes((int)(br.BaseStream.Length - br.BaseStream.Position));
		}
	}

	/// <summary>
	/// Makes the payload object of a kind: empty for a new one, or read from its bytes.
	/// </summary>
	public class DTCustomFileHeaderMgr
	{
		/// <summary>
		/// A new, empty payload of the kind; null for NONE (no payload).
		/// </summary>
		public static DTCustomPayload GetCustomHeader(DT_PAYLOAD_TYPE type)
		{
			switch (type)
			{
				case DT_PAYLOAD_TYPE.NONE:
					return null;
				case DT_PAYLOAD_TYPE.FREEVIEW:
					return new FreeViewHeader();
				case DT_PAYLOAD_TYPE.FREEVIEW_ACL:
					return new FreeViewHeaderACL();
				case DT_PAYLOAD_TYPE.FREEVIEW_3:
					return new FreeViewHeader3();
				case DT_PAYLOAD_TYPE.DS55_READER:
					return new DS55HeaderR();
				case DT_PAYLOAD_TYPE.DS55:
					return new DS55HeaderW();
				case DT_PAYLOAD_TYPE.ADP_FILE:
				case DT_PAYLOAD_TYPE.ADP_FILE2:
					return new ADPHeader(type);
				default:
					return new DTRawPayload(type);
			}
		}

		internal static DTCustomPayload Parse(DT_PAYLOAD_TYPE type, byte[] data)
		{
			DTCustomPayload payload = GetCustomHeader(type);
			if (payload != null)
			{
				payload.Parse(data);
			}
			return payload;
		}
	}
}
