using System;

namespace DSDeployShared.com.lanmeno.dsdeploy.exception
{
    /// <summary>
    ///  retry 금지 exception
    ///  ssh port 22가 입력되는 경우처럼 수정기회를 요청하는 예외로 사용함.
    /// </summary>
    public class DontRetryException : Exception
    {
        public DontRetryException(string message) : base(message)
        {
        }

        /// <summary>
        /// Wrapping keeps the underlying cause while still marking the failure as not to be
        /// retried.
        /// </summary>
        public DontRetryException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
