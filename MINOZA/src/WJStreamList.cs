using System.Collections;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// The data streams of a WJFile, found by name or by index.
	/// </summary>
	internal class WJStreamList
	{
		private ArrayList mList = new ArrayList();

		public WJStream this[string name]
		{
			get
			{
				for (int i = 0; i < mList.Count; i++)
				{
					WJStream s = (WJStream)mList[i];
					if (s.Name == name)
					{
						return s;
					}
				}
				return null;
			}
		}

		public WJStream this[int index]
		{
			get
			{
				return (WJStream)mList[index];
			}
		}

		public void Add(string name, WJStream stream)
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
	}
}
