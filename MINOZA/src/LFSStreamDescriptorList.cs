/*
 * Reads the file's stream descriptor region into an in-memory list. Clear runs first, so calling
 * Read again replaces the list rather than adding to it.
 */
using System;
using System.IO;

namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// Summary description for LFSStreamDescriptorList.
	/// </summary>
	class LFSStreamDescriptorList : System.Collections.Generic.List<LFSStreamDescriptor>
	{
		private LogRegion mStreamRegion;

		public LFSStreamDescriptorList( LogRegion region )
		{
			mStreamRegion = region;
		}
		
		public void Read( FileStream fs )
		{
            this.Clear();

            ulong fileLength = (ulong)fs.Length;
            // Rejects a region that starts or ends past the end of the file. The subtraction form
            // avoids overflowing Offset+Length.
            if (mStreamRegion.Offset > fileLength || mStreamRegion.Length > fileLength - mStreamRegion.Offset)
                throw new MINOZAError(String.Format("Invalid stream region. {0:X8}", mStreamRegion.Offset));

            fs.Seek((long)mStreamRegion.Offset, SeekOrigin.Begin);

			BinaryReader reader = new BinaryReader( fs );
			// The record count is rounded down, so any trailing bytes shorter than 256 are
			// ignored.
			for( int i = 0; i < (int)(mStreamRegion.Length / LFSStreamDescriptor.RECORD_SIZE) ; i++ )
			{
				LFSStreamDescriptor sd = new LFSStreamDescriptor();
				sd.Read( reader );
				Add( sd );
			}
		}
	}
}
