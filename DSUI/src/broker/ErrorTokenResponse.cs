/*
 * Two holders of public int fields with no behavior: file and user write tokens, and file, user
 * and limit SL values.
 */
namespace DSUI.com.lanmeno.dsclient.ui.broker
{
    public class ErrorTokenResponse
    {
        public int fileWriteToken;
        public int userWriteToken;
    }

    public class ErrorSecureLevelResponse
    {
        public int fileSL;
        public int userSL;
        public int limitSL;
    }
}
