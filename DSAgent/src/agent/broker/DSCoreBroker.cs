/*
 * Reads encrypted-file headers through MINOZA's FileFormat to return a file's token id and to sort
 * files into format codes 0 to 3.
 */
using System;
using MINOZA.Headers;
using MINOZA;
using DSAgent.com.lanmeno.dsclient.agent.session;
using DSAgent.com.lanmeno.dsclient.agent.mode;

namespace DSAgent.com.lanmeno.dsclient.agent.broker
{
    public class DSCoreBroker
    {
        // purpose : used by copy/paste, 
        public int getFileToken(String fullname){
            return FileFormat.GetHeaderEx(fullname).TokenId; 
        }

        public int getEncryptedFileType(String fullname)
        {
            // 0 : not eifs format
            // 1 : credential format
            // 2 : network-version format
            // 3 : old format

            if (!FileFormat.IsSecuFileEx(fullname))
                return 0;

            // Old-format files get code 3 before any header is read, so GetHeaderEx runs only on
            // files in the newer formats.
            if (FileFormat.IsOldFormat(fullname))
                return 3;

            DTFileHeader header = FileFormat.GetHeaderEx(fullname);
            // Payload types PayloadType_0 and Regular map to 1; every other payload type maps to
            // 2.
            if (header.PayloadType == DT_PAYLOAD_TYPE.PayloadType_0 ||
                header.PayloadType == DT_PAYLOAD_TYPE.PayloadType_Regular)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }
    }
}
