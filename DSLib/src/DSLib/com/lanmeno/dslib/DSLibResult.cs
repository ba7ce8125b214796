using System;

namespace DSLib.com.lanmeno.dslib
{
    /// <summary>
    /// Result code of a host check: 0 is success, any other value a failure described by errorMsg
    /// and ex.
    /// </summary>
    public class DSLibResult
    {
        public int result;
        public String errorMsg;
        public Exception ex;

        public DSLibResult(int r)
        {
            this.result = r;
        }

        public DSLibResult(int r, String msg)
        {
            this.result = r;
            this.errorMsg = msg;
        }

        /// <summary>
        /// A failure carried by an exception; its message becomes errorMsg.
        /// </summary>
        public DSLibResult(Exception e)
        {
            this.result = -1;
            this.ex = e;
            this.errorMsg = e.Message;
        }
    }
}
