/*
 * Carries a deployment error message and, optionally, a stack trace supplied by the caller that
 * replaces the runtime's own. Message and StackTrace return the stored strings when they are set,
 * and otherwise fall back to the base Exception values.
 */
using System;

namespace DSDeployShared.com.lanmeno.dsdeploy.deploy
{
    [Serializable]
    public class DSDeployException : Exception
    {
        public string _Message;

        public string _StackTrace;

        /// <summary>
        ///  예외 발생시키기(warning용)
        /// </summary>
        public static DSDeployException CreateException(string msgFormat, params object[] args) 
        {
            // For example, ("port {0}", 22) gives "port 22". A placeholder index beyond args makes
            // string.Format throw FormatException.
            return  new DSDeployException(string.Format(msgFormat, args));
        }

        public DSDeployException(string msg) : base(msg)
        {
        }

        /// <summary>
        /// This constructor uses the parameterless base, so only the two fields hold the text.
        /// </summary>
        public DSDeployException(string msg, string stackTrace)
        {
            _Message = msg;
            _StackTrace = stackTrace;
        }

        public DSDeployException(string msg, Exception innerEx) : base(msg, innerEx)
        {
        }

        public override string Message
        {
            get
            {
                // Only null triggers the fallback; an empty string is returned as is.
                if (_Message == null)
                {
                    return base.Message;
                }

                return _Message;
            }
        }

        public override string StackTrace
        {
            get
            {
                if (_StackTrace == null)
                {
                    return base.StackTrace;
                }
                return _StackTrace;
            }
        }

    }
}
