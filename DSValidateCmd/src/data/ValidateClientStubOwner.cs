using System;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.util;

namespace DSValidateCmd.com.lanmeno.dsvalidate.validate.data
{
    /// <summary>
    /// The client stub's owner while validating: its messages go to the log; no debug or trace
    /// output, and plain http, as the validator's messages say.
    /// </summary>
    public class ValidateClientStubOwner : IClientStub_Owner
    {
        public void debug(string msg)
        {
            Logger.getInstance().logMsg("[DSValidateCmd] " + msg);
        }

        public void log(Exception ex)
        {
            Logger.getInstance().logException(ex);
        }

        public void log(string msg)
        {
            Logger.getInstance().logMsg("[DSValidateCmd] " + msg);
        }

        public bool isDebug()
        {
            return false;
        }

        public bool isTrace()
        {
            return false;
        }

        public bool supportSSL()
        {
            return false;
        }

        public int useClientStubProtocolVer()
        {
            return 1013;
        }
    }
}
