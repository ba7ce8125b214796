/*
 * Plain data holder pairing a group's identifier with its name.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.data
{
    public class CS_DSGroup
    {
		public string mGroupID;
		public string mGroupName;
    }
}
