/*
 * Ordered list of one stream's extents, kept in the order they were added. A stream position is
 * turned into an extent by a linear search, and the reader then steps forward with GetNextExtent.
 */
using System;
using System.Collections;
using System.Text;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// A collection of LFSExtent used to store the map of a stream to the file
	/// </summary>
	class LFSExtentList
	{
		ArrayList mList = new ArrayList();

		public LFSExtentList()
		{
		}

		public LFSExtent this[int index]
		{
			get 
			{
				// A bad index is only logged here; the ArrayList access below still throws
				// ArgumentOutOfRangeException.
				if( index < 0 || index >= mList.Count )
					Console.WriteLine("index out of range: "+index);

				return (LFSExtent)mList[index]; 
			}
		}

		public void Add( LFSExtent ext )
		{
			mList.Add( ext );
		}

		public int Count
		{
			get
			{
				return mList.Count;
			}
		}

		public string ToString(int indent)
		{
			string space = "";
			for( int i = 0; i < indent; i++ )
				space += " ";

			StringBuilder sb = new StringBuilder();
			for( int i = 0; i < mList.Count; i++ )
			{
				sb.AppendLine(String.Format("{0}",this[i].ToString(indent+4)));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Searches front to back for the first extent whose half-open range [StreamOffset,
		/// StreamOffset+StreamLength) holds the position. With extents 0..4096 and 4096..8192,
		/// position 4096 picks the second. A position past every extent throws MINOZAError.
		/// </summary>
		public LFSExtent SeekStreamOffset(long stream_offset)
		{
			for( int i = 0; i < Count; i++ )
			{
				long offset = (long)this[i].StreamOffset;
				long max = (long)this[i].StreamOffset + this[i].StreamLength;
				if( offset <= stream_offset && stream_offset < max )
					return this[i];
			}

			throw new MINOZAError(String.Format("Seek Error. {0:X8}",stream_offset));
		}

		/// <summary>
		/// IndexOf matches with Equals, and LFSExtent does not override it, so `current` must be
		/// the very instance stored here. Passing the last extent asks for an index past the end.
		/// </summary>
		public LFSExtent GetNextExtent(LFSExtent current)
		{
			int index = mList.IndexOf( current );
			return this[index+1];
		}

		/// <summary>
		/// On an empty list this requests index -1.
		/// </summary>
		public LFSExtent Last
		{
			get
			{
				return this[Count - 1];
			}
		}

		public void Clear()
		{
			mList.Clear();
		}
	}
}
