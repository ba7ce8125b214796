using System;

namespace DSShared.com.lanmeno.dsclient.util
{
    /// <summary>
    /// Token layout: the low 24 bits are the write token and the high 8 bits are the security
    /// level.
    /// </summary>
    public class TokenInfoUtil
    {
        public static TokenInfoUtil thisInstance = null;

        public static TokenInfoUtil getInstance()
        {
            if (thisInstance == null)
                thisInstance = new TokenInfoUtil();

            return thisInstance;
        }

        public int getWriteToken(int writeToken)
        {
            // 16777215 is 0xFFFFFF, so 0x05123456 gives 0x123456.
            return writeToken & 16777215;
        }

        public int getSecureLevel(int writeToken)
        {
            // The masked value is cast to int before shifting, so a level of 128 or above comes
            // back negative because the shift is arithmetic.
            return (int)((writeToken & 4278190080)) >> 24;
        }

        public int changeSecureLevel(int writeToken, int secuLevel)
        {
            // A level of 5 on token 0x123456 gives 0x05123456; a level above 255 would overflow
            // the 8-bit field.
            return getWriteToken(writeToken) | (secuLevel << 24);
        }
    }
}
