/*
 * Wraps an exception with an optional override message for display: the shown text is the supplied
 * message when it is non-empty, otherwise the exception's own message, or an empty string when
 * neither exists.
 */
using System;
using DSLib.com.lanmeno.dslib.form.ctrl;

namespace DSLib.com.lanmeno.dslib.form
{
    public class DefaultExceptionInfo : IExceptionInfo
    {
        private string msg = null;
        private Exception ex = null;

        public DefaultExceptionInfo(Exception e)
        {
            this.ex = e;
        }

        public DefaultExceptionInfo(string m, Exception e)
        {
            this.msg = m;
            this.ex = e;
        }

        public String getShowMessage()
        {
            if (msg != null && msg.Length > 0)
                return msg; 
            if (ex == null)
                return "";
            return ex.Message;
        }

        /// <summary>
        /// Detail is reported exactly when an exception was supplied, whatever the override message
        /// holds.
        /// </summary>
        public bool hasDetailMsg()
        {
            if (ex == null)
                return false;
            return true;
        }

        public Exception getException()
        {
            return ex;
        }
    }
}
