/*
 * Overrides the NativeIniCtrl profile calls with kernel32 private-profile functions that take byte
 * arrays. Section, key and value text is therefore encoded and decoded with the code page given to
 * the constructor instead of the process default. Strings go out as NUL-terminated bytes from
 * getBytes, and results are decoded using the byte count each function returns; file paths are
 * still passed as plain strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace DSShared.com.lanmeno.dsclient.property.ini
{
    public class NativeIniCtrl_Encode : NativeIniCtrl
    {
        private System.Text.Encoding encoding;

        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        private static extern long WritePrivateProfileString(byte[] section, byte[] key, byte[] val, string filePath);

        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        private static extern int GetPrivateProfileString(byte[] section, byte[] key, byte[] def, byte[] retVal,
                                                    int size, string filePath);

        [DllImport("kernel32")]
        private static extern uint GetPrivateProfileSectionNames(byte[] lpszReturnBuffer, uint nSize, string lpFileName); //读取INI文件项名

        [DllImport("kernel32.dll")]
        private static extern uint GetPrivateProfileSection(byte[] lpAppName, byte[] lpReturnedString, uint nSize, string lpFileName);//读取一项节点下键值

        /// <summary>
        /// Encoding.GetEncoding throws for an encoding name it does not recognise.
        /// </summary>
        public NativeIniCtrl_Encode(string encode)
        {
            this.encoding = System.Text.Encoding.GetEncoding(encode);
        }
        /// <summary>
        /// A null string becomes a null buffer, which is marshalled as a null pointer.
        /// </summary>
        private Byte[] getBytes(string s)
        {
            if (s != null)
            {
                // Ended by a NUL: the native side reads the bytes as a C string.
                return encoding.GetBytes(s + "\0");
            }
            else
            {
                return null;
            }
        }

        public override void writePrivateProfileString(string section,string key,string val,string filePath)
        {
            WritePrivateProfileString(getBytes(section), getBytes(key), getBytes(val), filePath);
        }


        public override string getPrivateProfileString(string section, string key, string def, string fileName, int size=1024)
        {
            Byte[] bb = new byte[size];
            // r is the number of bytes copied, not counting the terminating NUL, so only those
            // bytes are decoded; a value longer than size - 1 bytes comes back cut off.
            int r = GetPrivateProfileString(getBytes(section), getBytes(key), getBytes(def), bb, size, fileName);
            return encoding.GetString(bb, 0, r).Trim();
        }


        public override string[] getPrivateProfileSectionNames(string lpFileName, uint size=327670)
        {
            Byte[] bb = new byte[size];
            uint r = GetPrivateProfileSectionNames(bb, size, lpFileName);
            if (r == 0)
            {
                return null;
            }
            // The buffer holds each name with its NUL, plus a final NUL that r does not count.
            // Sections A and B give "A\0B\0" with r = 4, and dropping the last character before
            // splitting yields ["A", "B"]. An r of 0 has already returned null.
            string names = encoding.GetString(bb, 0, (int)r);
            return names.Substring(0, names.Length - 1).Split((char)0);
        }


        public override string[] getPrivateProfileSection(string lpAppName, string lpFileName, uint size = 327670)
        {
            if (!File.Exists(lpFileName))
            {
                return null;
            }

            Byte[] bb = new byte[size];
            uint r = GetPrivateProfileSection(getBytes(lpAppName), bb, size, lpFileName);
            // A return of size - 2 means the buffer was too small, so a truncated section is
            // reported as null, the same as an empty one.
            if (r == size - 2 || r == 0)
            {
                return null;
            }

            string name = encoding.GetString(bb, 0, (int)r);
           
            // Entries are NUL separated "key=value" strings, each ended by its NUL; dropping the
            // last one before splitting avoids an empty final entry.
            return name.Substring(0, name.Length - 1).Split((char)0);
        }
    }
}
