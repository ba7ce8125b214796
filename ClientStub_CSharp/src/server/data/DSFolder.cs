/*
 * Holds one folder entry of a directory listing, either parsed from a '|'-separated string or
 * built directly from its four values.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server.data
{
 [Serializable]
 public class DSFolder : DSItem
 {
	public String fullPath;
	public String name;
    public int count;
	public long modifyTime;
    public DSFolder(String parseStr)
	{
		// Field 0 is the type flag; "0|/a/|a|3|1000" gives fullPath "/a/", name "a", count 3 and
		// modifyTime 1000.
		String[] strArray = parseStr.Split('|');
        fullPath = strArray[1];
        name = strArray[2];
        count = Convert.ToInt32(strArray[3]);
		modifyTime = Convert.ToInt64(strArray[4]);
	}
    public DSFolder(String fullPath, String name, int count, long modifyTime)
	{
        this.fullPath = fullPath;
        this.name = name;
        this.count = count;
		this.modifyTime = modifyTime;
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
