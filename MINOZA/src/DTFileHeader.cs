/*
 * Builds and parses a binary file header made of a fixed 80-byte block followed by an optional
 * payload. GetBytes writes the fields in declaration order with BinaryWriter, and Parse reads them
 * back in that same order, rejecting any version other than 3 and any unknown payload type. The
 * payload is either set raw through Payload or taken from a custom header when CustomHeader is
 * assigned. The 32-byte key is held encrypted with ShiftSEAL under a fixed key, and the algorithm
 * variant defaults to a registry value that is read once.
 */
using System.IO;
using System.Text;
using System;
using Microsoft.Win32;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// DTFileHeader ファイルに一つ存在するヘッダ
	/// </summary>
	internal class DTFileHeader
	{
		/// <summary>
		/// Cached result of GetShiftSealMethod; -1 means the registry has not been read yet.
		/// </summary>
		static int mShiftSealMethod = -1;
		internal static int GetShiftSealMethod()
		{
			if(mShiftSealMethod!=-1)
			{
				return mShiftSealMethod;
			}

			// Set to 0 before the read, so a missing key or value or any other failure leaves 0
			// cached and later calls do not retry.
			mShiftSealMethod = 0;
			try
			{
				//
				// ドライバ設定値
				//
				RegistryKey services = Registry.LocalMachine.OpenSubKey(
					@"SYSTEM\CurrentControlSet\Services\OsrDt");
			
				mShiftSealMethod = (int)services.GetValue("ShiftSealMethod");
				services.Close();
			}
			catch(Exception)
			{
			}

			return mShiftSealMethod;
		}


		//
		// サイン
		//
		public uint MagicNumber				= MagicTool.ToUInt32("SiFH");
		public int Version					= 3;
		public DT_ALGORITHM AlgorithmID		= DT_ALGORITHM.ShiftSEAL;
		/// <summary>
		/// This runs for every new instance, including the one Parse creates before it overwrites
		/// this field with the stored value.
		/// </summary>
		public int AlgorithmReserve			= GetShiftSealMethod();

		private byte[] mEncryptedKey		= new byte[32];
		
		//
		// ペイロード種類、ペイロード長、ペイロード
		//
		public DT_PAYLOAD_TYPE PayloadType	= DT_PAYLOAD_TYPE.NONE;
		public int PayloadLength			= 0;

		//
		// 予約
		//
		public byte[] Reserve				= new byte[24];

		//
		// ペイロード
		//
		private byte[] mPayload				= null;
		public byte[] Payload
		{
			get
			{
				return mPayload;
			}
			set
			{
				mPayload = value;
				// Keeps PayloadLength in step with the payload, so GetBytes sizes its buffer to
				// match.
				PayloadLength = mPayload.Length;
			}
		}
				
		//
		// 暗号化キー
		//
		public string PrivateKey
		{
			get
			{
				ShiftSEAL ss = new ShiftSEAL();
				byte[] default_key = Encoding.ASCII.GetBytes("12345678901234567890123456789012");
				byte[] result = new byte[32];

				// All 32 stored bytes are decrypted, so the returned string is always 32
				// characters long, including any trailing zero bytes.
				ss.DecryptBuffer(0, default_key, mEncryptedKey, result, (uint)result.Length, 0);

				return Encoding.ASCII.GetString(result);
			}
			set
			{
				ShiftSEAL ss = new ShiftSEAL();
				byte[] default_key = Encoding.ASCII.GetBytes("12345678901234567890123456789012");
				
				ss.EncryptBuffer(
					0,
					default_key,
					Encoding.ASCII.GetBytes(value),
					mEncryptedKey,
					(uint)value.Length,
					0);
			}
		}

		/// <summary>
		/// データを取得する
		/// </summary>
		public byte[] GetBytes()
		{
			// The 80 fixed bytes are magic, version, algorithm and variant (4 bytes each, 16 in
			// all), the key (32), payload type and length (4 bytes each, 8 in all) and the reserve
			// (24). For example, a 100-byte payload gives a 180-byte array.
			byte[] data = new byte[80+PayloadLength];
			
			BinaryWriter bw = new BinaryWriter(new MemoryStream(data));

			bw.Write(MagicNumber);
			bw.Write(Version);
			bw.Write((int)AlgorithmID);
			bw.Write(AlgorithmReserve);
			bw.Write(mEncryptedKey);
			bw.Write((int)PayloadType);
			bw.Write(PayloadLength);
			bw.Write(Reserve);
			
			if(PayloadLength!=0)
			{
				bw.Write(Payload);
			}

			bw.Close();

			return data;
		}

		public static DTFileHeader Parse(byte[] data)
		{
			BinaryReader br = new BinaryReader(new MemoryStream(data));
			DTFileHeader fh = new DTFileHeader();

			//
			// サイン
			//
			fh.MagicNumber			= br.ReadUInt32();
			fh.Version				= br.ReadInt32();

			// The version is checked before any other field is read, so an unsupported version
			// fails before any payload is parsed.
			if(fh.Version!=3)
			{
				throw new MINOZAError("Unsupport Version of DT header");
			}

			fh.AlgorithmID			= (DT_ALGORITHM)br.ReadInt32();
			fh.AlgorithmReserve		= br.ReadInt32();
			fh.mEncryptedKey		= br.ReadBytes(32);

			//
			// ペイロードタイプとペイロード長
			//
			fh.PayloadType			= (DT_PAYLOAD_TYPE)br.ReadInt32();
			fh.PayloadLength		= br.ReadInt32();

			//
			// 予約領域
			//
			fh.Reserve				= br.ReadBytes(24);

			//
			// ペイロード
			//
			if(fh.PayloadLength!=0)
			{
				fh.mPayload			= br.ReadBytes(fh.PayloadLength);
			}

			// The raw payload is also handed to the matching custom header class to parse, while
			// NONE leaves no custom header.
			switch(fh.PayloadType)
			{
				case DT_PAYLOAD_TYPE.NONE:	// ペイロード無し
				{
					fh.mCustomHeader = null;
					break;
				}
				case DT_PAYLOAD_TYPE.FREEVIEW:	// フリービュー
				{
					fh.mCustomHeader = new FreeViewHeader();
					fh.mCustomHeader.Parse(fh.mPayload);
					break;
				}
				case DT_PAYLOAD_TYPE.FILE_BASE_LOCAL:	// ファイル管理基地局
				{
					fh.mCustomHeader = new FBLocalHeader();
					fh.mCustomHeader.Parse(fh.mPayload);
					break;
				}
				default:
				{
					throw new MINOZAError("Unsupport Payload Type : "+fh.PayloadType);
				}
			}

			br.Close();

			return fh;
		}

		//
		// カスタムヘッダ
		//
		private DTCustomFileHeader mCustomHeader;

		public DTCustomFileHeader CustomHeader
		{
			get
			{
				return mCustomHeader;
			}
			set
			{
				mCustomHeader	= value;
				// Assigning a custom header replaces the payload type, length and bytes, so a
				// later GetBytes writes the custom header's bytes.
				PayloadType	= mCustomHeader.GetPayloadType();
				PayloadLength	= mCustomHeader.GetPayloadLength();
				mPayload		= mCustomHeader.GetBytes();
			}
		}

		/// <summary>
		/// 総サイズ(DTファイルヘッダ＋ログファイルヘッダ)
		/// </summary>
		public const int DT_FILE_HEADER_SIZE	= 80;
		const int REESERVE_SIZE					= 24;
		
		private const string DEFAULT_PRIVATE_KEY = "abcdefghijklmnopqrstuvwxyz123456";
	}
}
