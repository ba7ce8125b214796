using System;

namespace DSUI.com.lanmeno.dsclient.ui.broker
{
    /// <summary>
    /// UI op PLF/MINOZA 時會丟這個例外
    /// 重點是這個例外可以被CLIW/ShellExt利用
    /// (就是在 MINOZA c++/java 下可以透過EC的機制拋出)
    /// </summary>
    public class MINOZAInterfaceException : Exception
    {
        /// <summary>
        /// The code is kept as the exception Message so it can cross the MINOZA boundary as a plain
        /// string and be mapped back with getResString.
        /// </summary>
        public static String Exception_1 = "1"; //token diff
        public static String Exception_1_Msg = "user write token is different the file token."; //token diff
        public static String Exception_2 = "2"; //dst file exist
        public static String Exception_2_Msg = "dst file exist."; //dst file exist

        public MINOZAInterfaceException() : base("MINOZAInterfaceException")
        {

        }

        public MINOZAInterfaceException(String message) : base(message)
        {


        }

        /// <summary>
        /// 這個是專門給外界轉換訊息(Exception_1 -> msg)用的
        /// </summary>
        /// <returns></returns>
        public String getResString()
        {
            // An exact string match is needed: any message other than "1" or "2" is returned as it
            // is, without translation.
            if (Message == MINOZAInterfaceException.Exception_1)
            {
                return GUICtrl.getInstance().getResString("ErrorMsg_Exception_Msg3");
            }
            else if (Message == MINOZAInterfaceException.Exception_2)
            {
                return GUICtrl.getInstance().getResString("ErrorMsg_Exception_Msg4");
            }
            else
            {
                return Message;
            }
        }
    }
}
