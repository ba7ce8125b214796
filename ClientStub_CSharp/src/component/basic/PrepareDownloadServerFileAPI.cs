/*
 * Asks the server to prepare the file at location for download and stores the returned webRoot and
 * filename, or an error message when the code is non-zero.
 */
using System;
namespace ClientStub_CSharp.com.lanmeno.clientstub.component.basic
{
    public class PrepareDownloadServerFileAPI : BaseAPI
    {
        public string location;
        public int retCode;
        public string webRoot;
        public string filename;
        public string errorMsg;

        public PrepareDownloadServerFileAPI(string ip_str, int port_int, string webPath_str, string location_str)
            : base(ip_str, port_int, webPath_str, "PrepareDownloadServerFile")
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
            string[] ret = resultPV.GetResultMsg().Split(",".ToCharArray());
            retCode = System.Convert.ToInt32(ret[0]);

            if (retCode == 0)
            {
                webRoot = ret[1];
                filename = ret[2];
            }
            else
            {
                errorMsg = ret[1];
            }
        }
    }
}
