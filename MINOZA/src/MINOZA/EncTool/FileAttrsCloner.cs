using System;
using System.IO;

namespace MINOZA.EncTool
{
	/// <summary>
	/// Takes the attributes and times of a file, to give them back to it (or to another file)
	/// after it has been rewritten.
	/// </summary>
	public class FileAttrsCloner
	{
		private FileAttributes mAttributes;
		private DateTime mCreationTime;
		private DateTime mLastAccessTime;
		private DateTime mLastWriteTime;

		public FileAttrsCloner(string filename)
		{
			FileInfo fi = new FileInfo(filename);
			mAttributes = fi.Attributes;
			mCreationTime = fi.CreationTimeUtc;
			mLastAccessTime = fi.LastAccessTimeUtc;
			mLastWriteTime = fi.LastWriteTimeUtc;
		}

		/// <summary>
		/// The times are set first, as a read-only file takes no new times.
		/// </summary>
		public void CloneTo(string filename)
		{
			FileInfo fi = new FileInfo(filename);
			fi.Attributes = FileAttributes.Normal;
			fi.CreationTimeUtc = mCreationTime;
			fi.LastAccessTimeUtc = mLastAccessTime;
			fi.LastWriteTimeUtc = mLastWriteTime;
			fi.Attributes = mAttributes;
		}
	}
}
