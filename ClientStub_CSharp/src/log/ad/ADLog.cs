/*
 * Empty base class for the audit records, carrying the numeric category codes zero through four as
 * constants.
 */
namespace ClientStub_CSharp.com.lanmeno.clientstub.log.ad
{
    public class ADLog
    {
        public const int ADLog_Category_Print = 0;
        public const int ADLog_Category_PrintScreen = 1;
        public const int ADLog_Category_AltPrintScreen = 2;
        public const int ADLog_Category_CaptureSoftware = 3;
        public const int ADLog_Category_CopyPaste = 4;

        public ADLog()
        {
        }
    }
}
