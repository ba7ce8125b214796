/*
 * Wraps the ListActiveUserLicense request. It posts an optional search keyword and decodes a reply
 * that is either a bare return code or a comma list. The list carries a count and, when the count
 * is positive, a web root and file name.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.user
{
    public class ListActiveUserLicenseAPI: BaseAPI
    {
        String keyword;
        public int retCode;
        public int licenseCount;
        public String webRoot;
        public String filename;

        public ListActiveUserLicenseAPI(String ip_str, int port_int, String webPath_str, String keyword_str):base(ip_str, port_int, webPath_str, "ListActiveUserLicense")
        {
            keyword = keyword_str;
        }

        public override void addParameter(CHttpClient httpClient)
        {
            base.addParameter(httpClient);
            // A null or empty keyword is not posted at all.
            if (keyword != null && keyword.Length != 0)
            {
                httpClient.PostItems.Add("keyword", keyword);
            }
        }


        public override void handleResult(ProtocolVerifier resultPV)
        {
            String result = resultPV.GetResultMsg();
            // A reply whose first character is '0' is read as the list form: "0,2,/r,f.txt" gives
            // retCode 0, licenseCount 2, webRoot "/r" and filename "f.txt". With a count of 0, the
            // last two fields are not read and keep their old values.
            if (((Char)result.ToCharArray()[0]).Equals('0'))
            {
                String[] strs = result.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                retCode = Convert.ToInt32(strs[0]);
                licenseCount = Convert.ToInt32(strs[1]);
                if (licenseCount > 0)
                {
                    webRoot = strs[2];
                    filename = strs[3];
                }
            }
            else
            {
                // Any other first character means the whole reply is a return code, e.g. "-1".
                retCode = Convert.ToInt32(result);
            }
        }
    }
}
