/*
 * Base for listing entries: ParseStr returns a DSFolder when the string starts with "0" and a
 * DSFile otherwise.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.server.data
{
 [Serializable]
 public abstract class DSItem
 {
	public static DSItem ParseStr(String parseString)
	{
		if(parseString.StartsWith("0"))
		{
			return new DSFolder(parseString);
		}
		else 
		{
			return new DSFile(parseString);
		}
	}
    public abstract String FullPath {
	    get;
    }
    public abstract String Name {
	    get;
    }
    public abstract long ModifyTime {
	    get;
    }
 }
}
