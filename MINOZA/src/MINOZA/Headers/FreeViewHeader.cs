using System;
using System.IO;
using System.Text;

namespace MINOZA.Headers
{
	/// <summary>
	/// The limits of a FreeView file (104 bytes, the layout of the LFS FreeView header):
	/// ClientID[32], OpenPasswd[30], MacAddress[18], MaxOpenTimes, CurrentOpenTimes, StartTime and
	/// EndTime as yyyy&lt;&lt;16|mm&lt;&lt;8|dd, SyncTime. Text fields are ASCII padded with zeros,
	/// which the getters drop. A date of 0 is no limit: StartTime reads as DateTime.MinValue and
	/// EndTime as the last day of DateTime.MaxValue.
	/// </summary>
	public class FreeViewHeader : DTCustomPayload
	{
		private byte[] mClientID = new byte[32];
		private byte[] mOpenPasswd = new byte[30];
		private byte[] mMacAddress = new byte[18];
		private int mMaxOpenTimes = -1;
		private int mCurrentOpenTimes = 0;
		private int mStartTime = 0;
		private int mEndTime = 0;
		private long mSyncTime = 0;

		/// <summary>
		/// 32 characters, or null for none.
		/// </summary>
		public string ClientID
		{
			get
			{
				return Encoding.ASCII.GetString(mClientID).TrimEnd('\0');
			}
			set
			{
				if (value == null)
				{
					mClientID = new byte[32];
					return;
				}
				if (value.Length != 32)
				{
					throw new MINOZAError("The length of ClientID should be 32");
				}
				mClientID = Encoding.ASCII.GetBytes(value);
			}
		}

		public string OpenPasswd
		{
			get
			{
				return Encoding.ASCII.GetString(mOpenPasswd).TrimEnd('\0');
			}
			set
			{
				mOpenPasswd = ToField(value, 30, "OpenPasswd");
			}
		}

		public string MacAddress
		{
			get
			{
				return Encoding.ASCII.GetString(mMacAddress).TrimEnd('\0');
			}
			set
			{
				mMacAddress = ToField(value, 18, "MacAddress");
			}
		}

		private static byte[] ToField(string value, int size, string name)
		{
			byte[] field = new byte[size];
			if (value == null)
			{
				return field;
			}
			if (value.Length > size)
			{
				throw new MINOZAError(string.Format("The length of {0} should be at most {1}", name, size));
			}
			Encoding.ASCII.GetBytes(value, 0, value.Length, field, 0);
			return field;
		}

		public int MaxOpenTimes
		{
			get { return mMaxOpenTimes; }
			set { mMaxOpenTimes = value; }
		}

		public int CurrentOpenTimes
		{
			get { return mCurrentOpenTimes; }
			set { mCurrentOpenTimes = value; }
		}

		public DateTime StartTime
		{
			get { return (mStartTime == 0) ? DateTime.MinValue : ConvertDate(mStartTime); }
			set { mStartTime = ConvertDate(value); }
		}

		public DateTime EndTime
		{
			get { return (mEndTime == 0) ? DateTime.MaxValue.Date : ConvertDate(mEndTime); }
			set { mEndTime = ConvertDate(value); }
		}

		public long SyncTime
		{
			get { return mSyncTime; }
			set { mSyncTime = value; }
		}

		public bool CheckClientID
		{
			get { return !IsZero(mClientID); }
		}

		public bool CheckOpenPasswd
		{
			get { return !IsZero(mOpenPasswd); }
		}

		public bool CheckMacAddress
		{
			get { return !IsZero(mMacAddress); }
		}

		public bool CheckOpenCount
		{
			get { return mMaxOpenTimes > 0; }
		}

		private static bool IsZero(byte[] data)
		{
			foreach (byte b in data)
			{
				if (b != 0)
				{
					return false;
				}
			}
			return true;
		}

		internal static int ConvertDate(DateTime date)
		{
			return (date.Year << 16) + (date.Month << 8) + date.Day;
		}

		internal static DateTime ConvertDate(int date)
		{
			return new DateTime((date & 0x7FFF0000) >> 16, (date & 0x0000FF00) >> 8, date & 0x000000FF);
		}

		public override DT_PAYLOAD_TYPE GetPayloadType()
		{
			return DT_PAYLOAD_TYPE.FREEVIEW;
		}

		protected override void Write(BinaryWriter bw)
		{
			bw.Write(mClientID);
			bw.Write(mOpenPasswd);
			bw.Write(mMacAddress);
			bw.Write(mMaxOpenTimes);
			bw.Write(mCurrentOpenTimes);
			bw.Write(mStartTime);
			bw.Write(mEndTime);
			bw.Write(mSyncTime);
		}

		protected override void Read(BinaryReader br)
		{
			mClientID = br.ReadBytes(32);
			mOpenPasswd = br.ReadBytes(30);
			mMacAddress = br.ReadBytes(18);
			mMaxOpenTimes = br.ReadInt32();
			mCurrentOpenTimes = br.ReadInt32();
			mStartTime = br.ReadInt32();
			mEndTime = br.ReadInt32();
			mSyncTime = br.ReadInt64();
		}
	}

	/// <summary>
	/// A FreeView header with the rights (ACL bits) the viewer grants, stored after it.
	/// </summary>
	public class FreeViewHeaderACL : FreeViewHeader
	{
		public int ACL = 0;

		public override DT_PAYLOAD_TYPE GetPayloadType()
		{
			return DT_PAYLOAD_TYPE.FREEVIEW_ACL;
		}

		protected override void Write(BinaryWriter bw)
		{
			base.Write(bw);
			bw.Write(ACL);
		}

		protected override void Read(BinaryReader br)
		{
			base.Read(br);
			ACL = br.ReadInt32();
		}
	}

	/// <summary>
	/// A FreeView header with ACL and the lowest client version that may open the file.
	/// </summary>
	public class FreeViewHeader3 : FreeViewHeaderACL
	{
		public int MajorVersion = 0;
		public int MinorVersion = 0;
		public int RevisionVersion = 0;
		public int BuildVersion = 0;

		public override DT_PAYLOAD_TYPE GetPayloadType()
		{
			return DT_PAYLOAD_TYPE.FREEVIEW_3;
		}

		protected override void Write(BinaryWriter bw)
		{
			base.Write(bw);
			bw.Write(MajorVersion);
			bw.Write(MinorVersion);
			bw.Write(RevisionVersion);
			bw.Write(BuildVersion);
		}

		protected override void Read(BinaryReader br)
		{
			base.Read(br);
			MajorVersion = br.ReadInt32();
			MinorVersion = br.ReadInt32();
			RevisionVersion = br.ReadInt32();
			BuildVersion = br.ReadInt32();
		}
	}

	/// <summary>
	/// One role of a file and the rights it has: RoleID -1 stands for no role.
	/// </summary>
	public class DS_ACE
	{
		public int RoleID = 0;
		public int Permissions = 0;
	}

	/// <summary>
	/// The limits of a DS55 file: those of FreeView with ACL, plus the file's role entries (the
	/// first is the owner), stored as a count and RoleID/Permissions pairs.
	/// </summary>
	public abstract class DS55Header : FreeViewHeaderACL
	{
		public DS_ACE[] ACLEntries = new DS_ACE[0];

		protected override void Write(BinaryWriter bw)
		{
			base.Write(bw);
			bw.Write((ACLEntries == null) ? 0 : ACLEntries.Length);
			DTFileHeader.WriteACEs(bw, ACLEntries);
		}

		protected override void Read(BinaryReader br)
		{
			base.Read(br);
			ACLEntries = DTFileHeader.ReadACEs(br, br.ReadInt32());
		}
	}

	/// <summary>
	/// A DS55 file that its holders may change (the DS56 custom payload).
	/// </summary>
	public class DS55HeaderW : DS55Header
	{
		public override DT_PAYLOAD_TYPE GetPayloadType()
		{
			return DT_PAYLOAD_TYPE.DS55;
		}
	}

	/// <summary>
	/// A DS55 file that may only be read (made for the FreeViewer).
	/// </summary>
	public class DS55HeaderR : DS55Header
	{
		public override DT_PAYLOAD_TYPE GetPayloadType()
		{
			return DT_PAYLOAD_TYPE.DS55_READER;
		}
	}

	/// <summary>
	/// The limits of an ADP file, laid out as FreeView with ACL; ADP_FILE2 is the UM-only kind.
	/// </summary>
	public class ADPHeader : FreeViewHeaderACL
	{
		private DT_PAYLOAD_TYPE mType = DT_PAYLOAD_TYPE.ADP_FILE;

		public ADPHeader()
		{
		}

		internal ADPHeader(DT_PAYLOAD_TYPE type)
		{
			mType = type;
		}

		public override DT_PAYLOAD_TYPE GetPayloadType()
		{
			return mType;
		}
	}
}
