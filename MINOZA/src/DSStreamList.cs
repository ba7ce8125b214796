/*
 * Keeps DSStream objects in insertion order in an untyped ArrayList and finds them by position or
 * by name.
 */
using System.Collections;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// DSStreamList
	/// </summary>
	internal class DSStreamList
	{
		public DSStreamList()
		{
		}

		/// <summary>
		/// Linear search against each stream's Name, which is its data stream's name; returns the
		/// first match, or null when none matches.
		/// </summary>
		public DSStream this[string name]
		{
			get
			{
				//
				// リストを舐めて探す
				//
				for(int i=0; i<mList.Count; i++)
				{
					DSStream ds = (DSStream)mList[i];
					if(ds.Name==name)
					{
						//
						// 見つけた
						//
						return ds;
					}
				}

				//
				// 見つからなかった
				//
				return null;
			}
		}

		public DSStream this[int index]
		{
			get
			{
				return (DSStream)mList[index];
			}
		}

		/// <summary>
		/// The name argument is not stored and duplicates are kept; lookup by name uses
		/// DSStream.Name instead.
		/// </summary>
		public void Add(string name, DSStream stream)
		{
			mList.Add(stream);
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

		private ArrayList mList = new ArrayList();
	}
}
