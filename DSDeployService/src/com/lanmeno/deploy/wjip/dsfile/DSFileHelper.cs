using System;
using MINOZA;
using System.IO;
using MINOZA.Headers;
using DSShared.com.lanmeno.dsclient.util;

namespace DSDeployService.com.lanmeno.deploy.wjip.dsfile
{
    /// <summary>
    /// 此件負責 DSDeployer 與 D-Security 之間的溝通訊息.
    /// </summary>
    public class DSFileHelper
    {

        /// <summary>
        /// 回傳檔案的 SecurityLevel. 
        ///     
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>若為 D-Security 檔, 則回傳正整數,否則回傳 -1</returns>
        public static int getFileSecureLevel(string filename)
        {
            if (FileFormat.IsSecuFileEx(filename) == false)
                return -1;

            int writeToken = FileFormat.GetHeaderEx(filename).TokenId;

            return TokenInfoUtil.getInstance().getSecureLevel(writeToken);
        }

        public static void changeSecurityLevel(string privateKey, string filename, int secuLevel)
        {
            if(FileFormat.IsSecuFileEx(filename) == false)
            {
                // 就地轉安
                if (FileFormat.EncryptFileEx(privateKey, filename, filename + ".enc", TokenInfoUtil.getInstance().changeSecureLevel(0, secuLevel)))
                {
                    if (File.Exists(filename + ".src"))
                    {
                        File.Delete(filename + ".src");
                    }
                    File.Move(filename, filename + ".src");
                    File.Move(filename + ".enc", filename);
                    File.Delete(filename + ".src");
                }
                else
                {
                    // A failed encryption leaves the original untouched, and the exception counts
                    // as a retry failure.
                    throw new Exception("EncryptFileEx return false. (" + filename + ")");
                }
            }
            else
            {
                DTFileHeader header = FileFormat.GetHeaderEx(filename);

                if(TokenInfoUtil.getInstance().getSecureLevel(header.TokenId) == secuLevel)
                {
                    // 檢查時就可以判別避免進來要求更更.
                    return;
                }

                // Only the top 8 bits change; the write token in the low 24 bits is kept.
                header.TokenId = TokenInfoUtil.getInstance().changeSecureLevel(header.TokenId, secuLevel);
                FileFormat.Default.SetHeader(filename, header);
            }
        }

        public static bool needCleanSecurityLevel(string filename)
        {
            // 不是 D-Security 檔不需要清除 SecurityLevel
            if (FileFormat.IsSecuFileEx(filename) == false)
                return false;

            DTFileHeader header = FileFormat.GetHeaderEx(filename);

            // A token whose high byte is zero carries no security level, so there is nothing to
            // clear.
            if (TokenInfoUtil.getInstance().getWriteToken(header.TokenId) == header.TokenId)
                return false;

            return true;
        }

        public static void cleanSecurityLevel(string filename)
        {
            // 不是 D-Security 檔不需要清除 SecurityLevel
            if (FileFormat.IsSecuFileEx(filename) == false)
                return;

            DTFileHeader header = FileFormat.GetHeaderEx(filename);

            int originToken = TokenInfoUtil.getInstance().getWriteToken(header.TokenId);

            if (originToken == header.TokenId)
                return;

            header.TokenId = originToken;
            FileFormat.Default.SetHeader(filename, header);
        }

        /// <summary>
        /// Returns 0 for plain files, files without a payload, and payload types NONE,
        /// DSD_MODIFIED_FILE and DSD_NEW_FILE; any other type is returned as its numeric value.
        /// </summary>
        public static int canNotChangeDSHeader(string filename)
        {
            if (FileFormat.IsSecuFileEx(filename) == false)
                return 0;

            MINOZA.Headers.DTCustomPayload payload = FileFormat.GetHeaderEx(filename).Payload;

            if (payload == null)
                return 0;

            switch(payload.GetPayloadType())
            {
                case DT_PAYLOAD_TYPE.NONE:
                case DT_PAYLOAD_TYPE.DSD_MODIFIED_FILE:
                case DT_PAYLOAD_TYPE.DSD_NEW_FILE:
                    return 0;

                default:
                    break;
            }

            return (int) payload.GetPayloadType();
        }

    }
}
