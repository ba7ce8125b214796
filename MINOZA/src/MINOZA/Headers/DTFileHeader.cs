using System;
using System.IO;
using System.Text;

namespace MINOZA.Headers
{
	/// <summary>
	/// The DT file header of a secured file, version 5. It is the 80-byte LFS DT header (version 3:
	/// "SiFH", version, AlgorithmID, AlgorithmReserve, the wrapped 32-byte key, PayloadType,
	/// PayloadLength, 24 reserved bytes) with the reserved bytes used: TokenId, the number of role
	/// entries and 16 reserved bytes; then ArchiveId (32 ASCII characters, zeros for none), the
	/// payload, and the role entries as RoleID/Permissions pairs. Version 3 headers (the old
	/// format) are read as well, with no token, archive id or roles.
	/// </summary>
	public class DTFileHeader
	{
		public const int VERSION = 5;
		public const int OLD_VERSION = 3;

		/// <summary>
		/// The private key is kept wrapped with ShiftSEAL under this built-in key, as the LFS
		/// header does.
		/// </summary>
		private const string KEY_WRAP_KEY = "12345678901234567890123456789012";

		public uint MagicNumber = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("SiFH"), 0);
		public int Version = VERSION;
		public int AlgorithmID = 0;
		public int AlgorithmReserve = GetShiftSealMethod(null);
		public int TokenId = 0;
		public DS_ACE[] ACEs = new DS_ACE[0];
		public DT_PAYLOAD_TYPE PayloadType = DT_PAYLOAD_TYPE.NONE;

		private byte[] mEncryptedKey = new byte[32];
		private byte[] mArchiveId = new byte[32];
		private DTCustomPayload mPayload = null;

		/// <summary>
		/// The ShiftSEAL method that new files get: the driver's setting
		/// (HKLM\SYSTEM\CurrentControlSet\Services\OsrDt!ShiftSealMethod, 0 when absent). The
		/// setting is one for every path.
		/// </summary>
		public static int GetShiftSealMethod(string filename)
		{
			return MINOZA.FileFormats.LFS.DTFileHeader.GetShiftSealMethod();
		}

		public DTCustomPayload Payload
		{
			get
			{
				return mPayload;
			}
			set
			{
				mPayload = value;
				PayloadType = (value == null) ? DT_PAYLOAD_TYPE.NONE : value.GetPayloadType();
			}
		}

		public int RoleIdCounts
		{
			get
			{
				return (ACEs == null) ? 0 : ACEs.Length;
			}
		}

		public string ArchiveId
		{
			get
			{
				return Encoding.ASCII.GetString(mArchiveId).TrimEnd('\0');
			}
			set
			{
				mArchiveId = new byte[32];
				if (value != null)
				{
					Encoding.ASCII.GetBytes(value, 0, Math.Min(value.Length, 32), mArchiveId, 0);
				}
			}
		}

		/// <summary>
		/// True when an archive id other than empty or all '0' is set.
		/// </summary>
		public bool HasArchiveId()
		{
			string id = ArchiveId;
			return id.Length != 0 && id.Trim('0').Length != 0;
		}

		public string PrivateKey
		{
			get
			{
				byte[] result = new byte[32];
				new ShiftSEAL().DecryptBuffer(0, Encoding.ASCII.GetBytes(KEY_WRAP_KEY), mEncryptedKey, result, (uint)result.Length, 0);
				return Encoding.ASCII.GetString(result);
			}
			set
			{
				byte[] key = Encoding.ASCII.GetBytes(value);
				mEncryptedKey = new byte[32];
				new ShiftSEAL().EncryptBuffer(0, Encoding.ASCII.GetBytes(KEY_WRAP_KEY), key, mEncryptedKey, (uint)Math.Min(key.Length, 32), 0);
			}
		}

		/// <summary>
		/// Takes the key and cipher of another header, so a rewritten header still opens the data
		/// it describes.
		/// </summary>
		internal void CopyKeyFrom(DTFileHeader other)
		{
			mEncryptedKey = (byte[])other.mEncryptedKey.Clone();
			AlgorithmID = other.AlgorithmID;
			AlgorithmReserve = other.AlgorithmReserve;
		}

		public void Read(MemoryStream ms)
		{
			BinaryReader br = new BinaryReader(ms);

			MagicNumber = br.ReadUInt32();
			Version = br.ReadInt32();
			if (Version != VERSION && Version != OLD_VERSION)
			{
				throw new MINOZAError("Unsupport Version of DT header");
			}
			AlgorithmID = br.ReadInt32();
			AlgorithmReserve = br.ReadInt32();
			mEncryptedKey = br.ReadBytes(32);
			DT_PAYLOAD_TYPE type = (DT_PAYLOAD_TYPE)br.ReadInt32();
			int payload_length = br.ReadInt32();

			int ace_count = 0;
			if (Version == VERSION)
			{
				TokenId = br.ReadInt32();
				ace_count = br.ReadInt32();
				br.ReadBytes(16);
				mArchiveId = br.ReadBytes(32);
			}
			else
			{
				br.ReadBytes(24);
			}

			byte[] payload = br.ReadBytes(payload_length);
			if (payload.Length != payload_length)
			{
				throw new MINOZAError("WJFS FORMAT ERROR");
			}
			Payload = DTCustomFileHeaderMgr.Parse(type, payload);
			PayloadType = type;
			ACEs = ReadACEs(br, ace_count);
		}

		/// <summary>
		/// Writes version 5. With PayloadType NONE no payload is written, whatever Payload holds.
		/// </summary>
		public void Write(MemoryStream ms)
		{
			BinaryWriter bw = new BinaryWriter(ms);
			byte[] payload = (PayloadType == DT_PAYLOAD_TYPE.NONE || mPayload == null) ? new byte[0] : mPayload.GetBytes();

			bw.Write(MagicNumber);
			bw.Write(VERSION);
			bw.Write(AlgorithmID);
			bw.Write(AlgorithmReserve);
			bw.Write(mEncryptedKey);
			bw.Write((int)PayloadType);
			bw.Write(payload.Length);
			bw.Write(TokenId);
			bw.Write(RoleIdCounts);
			bw.Write(new byte[16]);
			bw.Write(mArchiveId);
			bw.Write(payload);
			WriteACEs(bw, ACEs);
			bw.Flush();
		}

		internal static DS_ACE[] ReadACEs(BinaryReader br, int count)
		{
			DS_ACE[] aces = new DS_ACE[count];
			for (int i = 0; i < count; i++)
			{
				aces[i] = new DS_ACE();
				aces[i].RoleID = br.ReadInt32();
				aces[i].Permissions = br.ReadInt32();
			}
			return aces;
		}

		internal static void WriteACEs(BinaryWriter bw, DS_ACE[] aces)
		{
			if (aces == null)
			{
				aces = new DS_ACE[0];
			}
			foreach (DS_ACE ace in aces)
			{
				bw.Write(ace.RoleID);
				bw.Write(ace.Permissions);
			}
		}
	}
}
