/*
 * List of a file's streams, kept sorted by name. Lookup is by name or by position.
 */
using System;
using System.Collections;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// A collection of LFSStream
	/// </summary>
	class LFSStreamList : IComparer
	{
		ArrayList mList = new ArrayList();

		/// <summary>
		/// Linear search that returns the first match, or null when no stream has that name.
		/// </summary>
		public LFSStream this[string name]
		{
			get 
			{
				for( int i = 0; i < mList.Count; i++ )
				{
					LFSStream s = (LFSStream)mList[i];
					if( s.Name == name )
						return s;
				}
				return null;
			}
		}

		public LFSStream this[int index]
		{
			get
			{
				return (LFSStream)(mList[index]);
			}
		}

		public void Add( string name, LFSStream stream )
		{
			mList.Add( stream );
			// Sorting again after every Add means an integer index can point to a different stream
			// once a stream has been added.
			Sort();
		}

		public int Count
		{
			get
			{
				return mList.Count;
			}
		}

		public void Clear()
		{
			mList.Clear();
		}

		private void Sort()
		{
			mList.Sort( this );
		}

		int IComparer.Compare( object x, object y )
		{
			LFSStream a = (LFSStream)x;
			LFSStream b = (LFSStream)y;
			// String.Compare here uses the current culture, and a null name sorts first.
			return String.Compare( a.Name, b.Name );
		}
	}

}
