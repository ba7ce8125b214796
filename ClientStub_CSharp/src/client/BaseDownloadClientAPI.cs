/*
 * Fixes the local file for every client installer download subclass, so each supplies only its
 * method name and URL path while the file lands at destPath plus wjfs_inst.exe.
 */
using ClientStub_CSharp.com.lanmeno.clientstub.client.form;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client
{
    public abstract class BaseDownloadClientAPI : BaseDownloadFileAPI
    {
        public const string UpdateClientFilename = "wjfs_inst.exe";

        public BaseDownloadClientAPI(string ip_str, int port_int, string webPath_str, string destPath_str)
            : base(ip_str, port_int, webPath_str, destPath_str, UpdateClientFilename)
        {
        }
    }
}
