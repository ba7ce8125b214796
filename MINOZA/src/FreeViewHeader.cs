/*
 * Holds a fixed 104-byte payload of type FREEVIEW: three fixed-width ASCII fields, then open
 * counters, two packed dates and a 64-bit sync value. The property setters enforce the field
 * widths. GetBytes writes the fields in a fixed order into a buffer of HEADER_SIZE bytes, and
 * Parse reads them back in the same order. The Check properties report which fields are set by
 * testing for non-zero bytes or a positive count.
 */
using System.IO;
using System.Text;
using System;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// FreeView ヘッダ
	/// </summary>
	internal class FreeViewHeader : DTCustomFileHeader
	{
		private byte[] mClientID = new byte[32];
		public string ClientID
		{
			get
			{
				return Encoding.ASCII.GetString(mClientID);
			}
			set
			{
				if(value==null)
				{
					mClientID = new byte[32];
					return;
				}
				
				// Exactly 32 characters keeps the array at 32 bytes; null resets it to all zeros,
				// which CheckClientID treats as unset.
				if(value.Length!=32)
				{
					throw new MINOZAError("The length of ClientID should be 32");
				}

				mClientID = Encoding.ASCII.GetBytes(value);
			}
		}

		private byte[] mOpenPasswd = new byte[30];
		public string OpenPasswd
		{
			get
			{
				return Encoding.ASCII.GetString(mOpenPasswd);
			}
			set
			{
				if(value==null)
				{
					mOpenPasswd = new byte[30];
					return;
				}
				
				// Up to 30 characters are copied into a fresh zero-filled buffer, so "abc" leaves
				// 27 trailing zero bytes, which the getter returns as NUL characters.
				if(value.Length>30)
				{
					throw new MINOZAError("The length of OpenPasswd should be less than 30");
				}

				mOpenPasswd = new byte[30];
				Encoding.ASCII.GetBytes(value, 0, value.Length, mOpenPasswd, 0);
			}
		}

		private byte[] mMacAddress = new byte[18];
		public string MacAddress
		{
			get
			{
				return Encoding.ASCII.GetString(mMacAddress);
			}
			set
			{
				if(value==null)
				{
					mMacAddress = new byte[18];
					return;
				}

				// Exactly 18 characters keeps the array at its fixed width; null resets it to
				// zeros.
				if(value.Length!=18)
				{
					throw new MINOZAError("The length of MacAddress should be 18");
				}

				mMacAddress = Encoding.ASCII.GetBytes(value);
			}
		}

		/// <summary>
		/// -1 by default; CheckOpenCount treats any value of 0 or below as unset.
		/// </summary>
		private int mMaxOpenTimes		= -1;
		public int MaxOpenTimes
		{
			get
			{
				return mMaxOpenTimes;
			}
			set
			{
				mMaxOpenTimes = value;
			}
		}

		private int mCurrentOpenTimes	= 0;
		public int CurrentOpenTimes
		{
			get
			{
				return mCurrentOpenTimes;
			}
			set
			{
				mCurrentOpenTimes = value;
			}
		}

		private int mStartTime			= 0;
		public DateTime StartTime
		{
			get
			{
				return ConvertDate(mStartTime);
			}
			set
			{
				mStartTime = ConvertDate(value);
			}
		}

		private int mEndTime			= 0;
		public DateTime EndTime
		{
			get
			{
				return ConvertDate(mEndTime);
			}
			set
			{
				mEndTime = ConvertDate(value);
			}
		}

		private long mSyncTime			= 0;
		public long SyncTime
		{
			get
			{
				return mSyncTime;
			}
			set
			{
				mSyncTime = value;
			}
		}

		/// <summary>
		/// Packs the year into bits 16 and up, the month into bits 8-15 and the day into bits 0-7
		/// of one int.
		/// </summary>
		private int ConvertDate(DateTime date)
		{
			return (date.Year<<16)
					+(date.Month<<8)
					+(date.Day);
		}

		private DateTime ConvertDate(int date)
		{
			// Reverses the packing, with the year mask dropping the sign bit. The default stored
			// value 0 gives year 0, which DateTime rejects, so reading StartTime or EndTime before
			// either is set or parsed throws.
			int year	= (date & 0x7FFF0000)>>16;
			int month	= (date & 0x0000FF00)>>8;
			int day		= (date & 0x000000FF);

			DateTime result = new DateTime(year, month, day);
			Console.WriteLine("ConvertDate {0:X8} {1}", date, result);

			return result;
		}

		/// <summary>
		/// 32 + 30 + 18 + 4 + 4 + 4 + 4 + 8 = 104 bytes.
		/// </summary>
		public const int HEADER_SIZE = 32+30+18+4+4+4+4+8;
		
		public override byte[] GetBytes()
		{
			byte[] data = new byte[HEADER_SIZE];
			
			// Writes exactly HEADER_SIZE bytes; each byte array must keep its fixed width or every
			// offset after it shifts.
			BinaryWriter bw = new BinaryWriter(new MemoryStream(data));

			bw.Write(mClientID);
			bw.Write(mOpenPasswd);
			bw.Write(mMacAddress);
			bw.Write(mMaxOpenTimes);
			bw.Write(mCurrentOpenTimes);
			bw.Write(mStartTime);
			bw.Write(mEndTime);
			bw.Write(mSyncTime);

			return data;
		}

		public override void Parse(byte[] data)
		{
			// Reads in the same order GetBytes writes; input shorter than 104 bytes ends in an
			// end-of-stream exception from the reader.
			BinaryReader br = new BinaryReader(new MemoryStream(data));

			mClientID = br.ReadBytes(32);
			mOpenPasswd = br.ReadBytes(30);
			mMacAddress = br.ReadBytes(18);
			mMaxOpenTimes = br.ReadInt32();
			mCurrentOpenTimes = br.ReadInt32();
			mStartTime = br.ReadInt32();
			mEndTime = br.ReadInt32();
			mSyncTime = br.ReadInt64();
		}

		public override DT_PAYLOAD_TYPE GetPayloadType()
		{
			return DT_PAYLOAD_TYPE.FREEVIEW;
		}

		public override int GetPayloadLength()
		{
			return FreeViewHeader.HEADER_SIZE;
		}

		/// <summary>
		/// True when any byte is non-zero, so an all-zero field counts as absent; the other two
		/// byte checks work the same way.
		/// </summary>
		public bool CheckClientID
		{
			get
			{
				for(int i=0; i<mClientID.Length; i++)
				{
					if(mClientID[i]!=0)
					{
						return true;
					}
				}

				return false;
			}
		}

		public bool CheckOpenPasswd
		{
			get
			{
				for(int i=0; i<mOpenPasswd.Length; i++)
				{
					if(mOpenPasswd[i]!=0)
					{
						return true;
					}
				}

				return false;
			}
		}

		public bool CheckMacAddress
		{
			get
			{
				for(int i=0; i<mMacAddress.Length; i++)
				{
					if(mMacAddress[i]!=0)
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Only a positive MaxOpenTimes counts; the default -1 and 0 both give false.
		/// </summary>
		public bool CheckOpenCount
		{
			get
			{
				return mMaxOpenTimes>0;
			}
		}

		/// <summary>
		/// Splits data into lines of at most each_line_size bytes in BitConverter's dash-separated
		/// hex; 30 bytes at 16 per line give a 16-byte and a 14-byte line.
		/// </summary>
		private string toHexLines(byte[] data, int each_line_size)
		{
			StringBuilder sb = new StringBuilder();

			int index = 0;
			while(index<data.Length)
			{
				int length;
				
				if(each_line_size<(data.Length-index))
				{
					length = each_line_size;
				}
				else
				{
					length = data.Length-index;
				}

				sb.AppendLine(BitConverter.ToString(data, index, length));
				index += length;
			}

			return sb.ToString();
		}

		/// <summary>
		/// The dates and SyncTime are shown as raw hex of their stored values, not through
		/// ConvertDate.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("ClientID:\n{0}\n", toHexLines(mClientID, 16));
			sb.AppendFormat("OpenPasswd:\n{0}\n", toHexLines(mOpenPasswd, 16));
			sb.AppendFormat("MacAddress:\n{0}\n", toHexLines(mMacAddress, 16));
			sb.AppendFormat("MaxOpenTimes: {0}\n", mMaxOpenTimes);
			sb.AppendFormat("CurrentOpenTimes: {0}\n", mCurrentOpenTimes);
			sb.AppendFormat("StartTime: {0:X8}\n", mStartTime);
			sb.AppendFormat("EndTime: {0:X8}\n", mEndTime);
			sb.AppendFormat("SyncTime: {0:X16}\n", mSyncTime);

			return sb.ToString();
		}
	}
}
