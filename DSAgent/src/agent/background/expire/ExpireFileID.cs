/*
 * Represents 16-byte file IDs for the expire list. Static checks recognise the list file's header
 * ID and reject all-zero IDs, and each instance holds one copied ID for comparison. Byte
 * comparisons go through memcmp imported from msvcrt.dll.
 */
using System;
using System.Runtime.InteropServices;

namespace DSAgent.com.lanmeno.dsclient.agent.background.expire {
    public class ExpireFileID {
        public static readonly byte[] MagicFileID = { 
            0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 
            0xA0, 0xB1, 0xC2, 0xD3, 0xE4, 0xF5, 0xFF, 0xFF
        };

        /// <summary>
        /// 檢查 buffer 是否為 ExpireFileList 記號的 FILEID 
        /// </summary>
        public static Boolean isMagicFileID(byte[] buffer) {
            if (buffer == null || buffer.Length != 16) {
                return false;
            }
            // Both arrays are 16 bytes here, so memcmp compares exactly the whole ID.
            return ((memcmp(buffer, MagicFileID, buffer.Length) == 0) ? true : false);
        }

        /// <summary>
        /// 檢查 buffer 是否為 有效的 FILEID
        /// </summary>
        public static Boolean isValidateFileID(byte[] buffer) {
            if (buffer == null || buffer.Length != 16) {
                return false;                
            }

            // 全部為零都不是有效的 FILEID
            foreach (byte bt in buffer) {
                if (bt != 0) {
                    return true;
                }
            }
            return false;
        }

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int memcmp(byte[] b1, byte[] b2, long count);

        public byte[] fileID = new byte[16];

        public ExpireFileID(byte[] buffer) {
            // Copies the first 16 bytes; a shorter buffer makes Array.Copy throw.
            Array.Copy(buffer, fileID, 16);
        }

        public Boolean isEqual(byte[] buffer) {
            // Compares buffer.Length bytes, so callers pass a 16-byte ID, as isInList does after
            // validation.
            return ((memcmp(buffer, this.fileID, buffer.Length) == 0) ? true : false);
        }
    }
}
