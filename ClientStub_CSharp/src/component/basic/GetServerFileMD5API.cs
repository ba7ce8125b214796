/*
 * Asks the server for the MD5 of the file at location and stores it in md5, or stores errorMsg
 * when the returned code is non-zero.
 */
using System;
namespace ClientStub_CSharp.com.lanmeno.clientstub.component.basic
{
    public class GetServerFileMD5API : BaseAPI
    {
        public string location;
        public int retCode;
        public string md5;
        public string errorMsg;

        public GetServerFileMD5API(string ip_str, int port_int, string webPath_str, string location_str)
            : base(ip_str, port_int, webPath_str, "GetServerFileMD5")
        {
            location = location_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            httpClient.PostItems.Add("location", location);
        }

        public override void handleResult(ProtocolVerifier resultPV)
        {
            // For example, 0,abc sets md5 abc and 3,msg sets errorMsg to msg. Empty fields are
            // removed first, and a bare code throws when index 1 is read.
            string[] ret = resultPV.GetResultMsg().Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            retCode = System.Convert.ToInt32(ret[0]);

            if (retCode == 0)
            {
                md5 = ret[1];
            }
            else
            {
                errorMsg = ret[1];
            }
        }
    }
}
