/*
 * Reads MINOZA file headers to give a file its token id, sort it into an integer type code and
 * turn that code into a sub-icon resource name. getFileSubIconByEncryptedFileType depends on the
 * codes from getEncryptedFileType, so the two must change together.
 */
using System;

namespace DSUI.com.lanmeno.dsclient.ui.broker
{
    public class DSCoreBroker
    {
        public int getFileToken(String fullname)
        {
            return MINOZA.FileFormat.GetHeaderEx(fullname).TokenId;
        }


        /// <summary>
        /// The codes are: 0 when IsSecuFileEx rejects the file, 3 for old-format secure files, and
        /// otherwise by payload type. That gives 5 for a file, directory or compressed file, 1 for
        /// an encrypted file or mail, and 2 for anything else.
        /// </summary>
        public int getEncryptedFileType(String fullname)
        {
            if (!MINOZA.FileFormat.IsSecuFileEx(fullname))
            {
                return 0;
            }
            else
            {
                if (MINOZA.FileFormat.IsOldFormat(fullname))
                {
                    return 3;
                }
                else
                {
                    MINOZA.Headers.DT_PAYLOAD_TYPE payloadType = MINOZA.FileFormat.GetHeaderEx(fullname).PayloadType;
                    switch (payloadType)
                    {
                        case MINOZA.Headers.DT_PAYLOAD_TYPE.DT_PAYLOAD_FILE:
                        case MINOZA.Headers.DT_PAYLOAD_TYPE.DT_PAYLOAD_DIRECTORY:
                        case MINOZA.Headers.DT_PAYLOAD_TYPE.DT_PAYLOAD_COMP_FILE:
                            return 5;

                        case MINOZA.Headers.DT_PAYLOAD_TYPE.DT_PAYLOAD_ENC_FILE:
                        case MINOZA.Headers.DT_PAYLOAD_TYPE.DT_PAYLOAD_MAIL:
                            return 1;

                        default:
                            return 2;
                    }
                }
            }
        }

        /// <summary>
        /// For example, a new-format mail file gives 1 and "key5", while a non-secure file gives 0
        /// and null.
        /// </summary>
        public String getFileSubIconByEncryptedFileType(String fullname)
        {
            int type = getEncryptedFileType(fullname);
            switch (type)
            {
                case 1:
                case 5:
                case 6:
                    return "key5";
                case 2:
                    return "key6";
                case 3:
                    return "key7";
                default:
                    return null;
            }
        }
    }
}
