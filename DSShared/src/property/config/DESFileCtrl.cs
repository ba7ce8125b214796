/*
 * Reads and writes config lines, encrypting each line unless the file is marked as plain text.
 * Strings are turned into two bytes per character (low byte first) before encryption, and turned
 * back the same way after decryption. Each logical line is stored as two physical lines: a decimal
 * byte length, then the encrypted payload. readLine and writeLine override the FileCtrl versions,
 * so config readers call them unchanged. fileType, which initForRead sets from the file's header,
 * chooses between the encrypted and the plain path.
 */
using System;
using System.Text;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    public class DESFileCtrl : FileCtrl
    {
        public DESFileCtrl()
        {
            // initForWrite writes this marker as the header. On read, initForRead replaces
            // fileType with whatever header the file holds.
            fileType = ConfigCtrl.Encode_Data;
        }

        /* --- DES 演算法相關 --- */

        public String changeByteToChar(byte[] ary)
        {

            // Joins each byte pair into one char, low byte first. For example, bytes 0x41,0x00
            // become 0x0041, which is 'A'.
            char[] cary = new char[ary.Length / 2];
            for (int i = 0; i < ary.Length; i += 2)
            {
                cary[i / 2] = (char)((uint)ary[i + 1]);
                cary[i / 2] = (char)((uint)cary[i / 2] << 8);


                cary[i / 2] = (char)((uint)cary[i / 2] + ary[i]);

            }

            return new String(cary);
        }

        /// <summary>
        /// This is the inverse of changeByteToChar, so the output is twice the length of the
        /// string. For example, "ab" becomes 61 00 62 00.
        /// </summary>
        public byte[] changeCharToByte(String str)
        {
            char[] carray = str.ToCharArray();
            byte[] ary = new byte[carray.Length * 2];
            int i = 0;
            foreach (Char c in carray)
            {
                ary[i * 2] = (byte)(c & 0xff);
                ary[i * 2 + 1] = (byte)((c & 0xff00) >> 8);
                i++;
            }


            return ary;
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits. For example, {0x0A, 0xFF} becomes "0AFF".
        /// </summary>
        public String changeByteAry(byte[] ary)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Byte b in ary)
            {
                sb.AppendFormat("{0:X2}", b);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reverses changeByteAry two hex digits at a time, so "0AFF" becomes {10, 255}. A trailing
        /// odd character is dropped by the Length / 2 bound.
        /// </summary>
        public byte[] changeString(String pToDecrypt)
        {
            byte[] inputBuffer = new byte[pToDecrypt.Length / 2];
            for (int x = 0; x < pToDecrypt.Length / 2; x++)
            {
                int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
                inputBuffer[x] = (byte)i;
            }
            return inputBuffer;
        }

        /* --- DES 演算法相關 --- */

        public override String readLine()
        {
            // Plain-text files have no length line, so the base one-line read applies.
            if (fileType == ConfigCtrl.Text_Data) return base.readLine();

            // The first physical line is the byte length written by writeLine. A null here or on
            // the next line means end of file.
            String len = readLineSource();
            if (len == null) return null;
            int ilen = Convert.ToInt32(len);

            String value = readLineSource();
            if (value == null) return null;

            DSShared.com.lanmeno.dsclient.util.ZenraraDES des = new DSShared.com.lanmeno.dsclient.util.ZenraraDES();
            // ilen tells decryptString how many bytes of the original data to return.
            byte[] open = des.decryptString(Encoding.UTF8.GetBytes("DES_KEY_PLACEHOLDER"), Encoding.UTF8.GetBytes(value), ilen);
            String outStr = changeByteToChar(open);
            // Strips the "\n" that writeLine appended, along with any further trailing newlines.
            while (outStr.EndsWith("\n"))
            {
                outStr = outStr.Remove(outStr.Length - 1);
            }
            return outStr;
        }

        public override int writeLine(string str)
        {
            if (fileType == ConfigCtrl.Text_Data) return base.writeLine(str);

            String outStr = str + "\n";
            // Each char becomes two bytes. For example, "abc" becomes "abc\n", which is 4 chars
            // and gives 8.
            int len = outStr.Length * 2; // 最后输出的长度
            writeLineSource(""+len);


            byte[] cdata = changeCharToByte(outStr);

            DSShared.com.lanmeno.dsclient.util.ZenraraDES des = new DSShared.com.lanmeno.dsclient.util.ZenraraDES();
            
            byte[] encrypt = des.encryptString(Encoding.UTF8.GetBytes("DES_KEY_PLACEHOLDER"), cdata, len);
            // The payload goes out as one physical line, right after its length line.
            writeLineSource(Encoding.Default.GetString(encrypt));
            return 0;
        }
    }
}
