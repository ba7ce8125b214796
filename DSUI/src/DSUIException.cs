using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DSUI.com.lanmeno.dsclient.ui
{
    /// <summary>
    /// Keeps the wrapped exception in its own field instead of InnerException, so the serialization
    /// constructor and GetObjectData must both carry it under the same key.
    /// </summary>
    [Serializable]
    public class DSUIException : Exception
    {

        public Exception internalException;

        public DSUIException(String message, Exception ie) : base(message)
        {
            internalException = ie;
        }

        public DSUIException(String message) : base(message)
        {

        }

        protected DSUIException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key "InternalException" must match the one written in GetObjectData, or
            // deserialization fails to find the value.
            internalException = (Exception)info.GetValue("InternalException", typeof(Exception));
        }

        /// <summary>
        /// Gets the stack trace of the current exception.
        /// </summary>
        /// <returns><see cref="Exception.StackTrace"/> property of this <see cref="DSUIException"/> object plus the message and the stack trace of the internal exception if it's not null.</returns>
        public override string StackTrace
        {
            get
            {
                // With no wrapped exception the trace is exactly the base trace, so callers see
                // the same output as a plain Exception.
                if (internalException == null)
                {
                    return base.StackTrace;
                }
                else
                {
                    // Appends only the wrapped exception's message and trace, not its type,
                    // beneath a separator line; ToString below gives the fuller text.
                    return base.StackTrace + Environment.NewLine + "== Internal Exception ====================" + Environment.NewLine + internalException.Message + Environment.NewLine + internalException.StackTrace;
                }
            }
        }

        /// <summary>
        /// Creates and returns a string representation of the current <see cref="DSUIException"/>.
        /// </summary>
        /// <returns>A string representation of the current <see cref="Exception"/>.</returns>
        public override string ToString()
        {
            if (internalException == null)
            {
                return base.ToString();
            }
            else
            {
                return base.ToString() + Environment.NewLine + "== Internal Exception ====================" + Environment.NewLine + internalException.ToString();
            }
        }

        #region Serialization

        /// <summary>
        /// Sets the <see cref="SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="info"/> parameter is a null reference (Nothing in Visual Basic).
        /// </exception>

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Written before the base data; a null internalException is stored as null and comes
            // back as null in the serialization constructor.
            info.AddValue("InternalException", internalException, typeof(Exception));
            base.GetObjectData(info, context);
        }

        #endregion

    }
}
