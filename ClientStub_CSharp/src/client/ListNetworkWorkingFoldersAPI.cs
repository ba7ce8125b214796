/*
 * Fetches the network working folder list, one folder per reply line, with no extra parameters
 * posted.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public class ListNetworkWorkingFoldersAPI : BaseAPI
    {

        public String[] folders;

        public ListNetworkWorkingFoldersAPI(string ip_str, int port_int, string webPath_str)
            : base(ip_str, port_int, webPath_str, "ListNetworkWorkingFolders")
        {
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            String resultMsg = resultPV.GetResultMsg();
            folders = resultMsg.Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // A single element after the CRLF split may be a bare-LF reply, so it is split again;
            // "x\ny" becomes two folders.
            if (folders != null && folders.Length == 1)
            {
                folders = folders[0].Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            // The single word "null" means no folders and sets folders to null.
            if (folders != null && folders.Length == 1 && folders[0].Equals("null"))
            {
                folders = null;
            }
        }
    } // end of ListNetworkWorkingFoldersAPI
} // end of com.lanmeno.clientstub.client
