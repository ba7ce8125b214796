/*
 * Holds one file entry of a directory listing, built by splitting a '|'-separated string; field 0
 * is the type flag DSItem.ParseStr checks and is skipped here.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server.data
{
 [Serializable]
 public class DSFile : DSItem
 {
	public String fullPath;
	public String name;
	public long fileSize;
	public long modifyTime;
    public DSFile(String parseStr)
	{
		String[] strArray = parseStr.Split('|');
        fullPath = strArray[1];
        name = strArray[2];
		// Fewer than five fields throws IndexOutOfRangeException.
		fileSize = Convert.ToInt64(strArray[3]);
		modifyTime = Convert.ToInt64(strArray[4]);
	}
    public override String FullPath 
    {
	    get
	    {
		    return fullPath;
	    }
    }
    public override String Name 
    {
	    get
	    {
		    return name;
	    }
    }
    public override long ModifyTime 
    {
	    get
	    {
		    return modifyTime;
	    }
    }
 }
}
