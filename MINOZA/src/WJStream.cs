using System;
using System.IO;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// A data stream of a WJFile: the DSStream below it with its encryption callback raised here.
	/// </summary>
	internal class WJStream
	{
		private DSStream mStream;

		/// <summary>
		/// The fewest extents a stream is split into before its extent size grows (the LFS stream
		/// keeps at most this many extents in one descriptor).
		/// </summary>
		private const int MAX_EXTENTS = 50;
		private const int MIN_EXTENT_SIZE = 4096;

		public WJStream(DSStream stream)
		{
			mStream = stream;
			mStream.Transform += new TransformCallback(OnTransform);
		}

		public event TransformCallback Transform;

		/// <summary>
		/// Without a handler (or one that leaves output unset) the data passes unchanged.
		/// </summary>
		private void OnTransform(TransformDirection direct, byte[] blockheader, byte[] input, ref byte[] output, long offset)
		{
			if (Transform != null)
			{
				Transform(direct, blockheader, input, ref output, offset);
			}
			if (output == null)
			{
				output = input;
			}
		}

		public string Name
		{
			get
			{
				return mStream.Name;
			}
		}

		public ulong Size
		{
			get
			{
				return mStream.Size;
			}
			set
			{
				mStream.Size = value;
			}
		}

		/// <summary>
		/// The user header of the stream (a DTStreamHeader).
		/// </summary>
		public byte[] Header
		{
			get
			{
				return mStream.UserHeader;
			}
			set
			{
				mStream.UserHeader = value;
			}
		}

		public WJGuid StreamGUID
		{
			get
			{
				return mStream.StreamGUID;
			}
		}

		public int Read(byte[] array, int offset, int size)
		{
			return mStream.Read(array, offset, size);
		}

		public void Write(byte[] array, int offset, int size)
		{
			mStream.Write(array, offset, size);
		}

		public long Seek(long offset, SeekOrigin origin)
		{
			return mStream.Seek(offset, origin);
		}

		public void Close()
		{
			mStream.Close();
		}

		/// <summary>
		/// Picks the extent size for a stream of the given length, a multiple of 4096 that keeps
		/// it within MAX_EXTENTS extents (1 MB gives 24576), sets it and returns it.
		/// </summary>
		public int OptimizeExtentSize(long length)
		{
			long size = (length + MAX_EXTENTS - 1) / MAX_EXTENTS;
			size = ((size + MIN_EXTENT_SIZE - 1) / MIN_EXTENT_SIZE) * MIN_EXTENT_SIZE;
			if (size < MIN_EXTENT_SIZE)
			{
				size = MIN_EXTENT_SIZE;
			}
			mStream.DefaultExtentSize = (int)size;
			return (int)size;
		}
	}
}
