using System;
using MINOZA;
using MINOZA.Headers;

namespace DSAux
{
    /// <summary>
    /// Gives a new file its security level (started by LorviTo's SecurityLevelModifier when a file
    /// created while TortoiseProc runs matches a level's naming rule): a plain file is encrypted
    /// with the private key, then the level goes into the top 8 bits of the header's TokenId.
    /// </summary>
    class ModifySecurityLevel
    {
        /*
            Parameter:
                args[0]: file        - 完整檔名
                args[1]: private key
                args[2]: level       - 機密等級
        */
        public static int Run(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("DSAux.exe ModifySecurityLevel <filename> <private_key> <level>");
                return -1;
            }
            string filename = args[0];
            int level = Convert.ToInt32(args[2]);
            if (!FileFormat.IsSecuFileEx(filename))
            {
                FileFormat.EncryptFileEx(args[1], filename, filename);
            }
            DTFileHeader header = FileFormat.GetHeaderEx(filename);
            header.TokenId = (header.TokenId & 0x00ffffff) | (level << 24);
            FileFormat.Default.SetHeader(filename, header);
            Console.WriteLine("{0}: level {1}", filename, level);
            return 0;
        }
    }
}
