/*
 * Base type for review jobs. Each m_ property is a virtual read-only auto property that yields
 * null or 0 unless a subclass overrides it. The get methods simply forward to those properties, so
 * callers need not know the concrete job kind. m_TaskID, m_RedirectTag, m_OperationType and
 * m_Tooltip have no forwarding method and are read directly.
 */
using System;

using DSShared.com.lanmeno.dsclient.user;

namespace DSUI.com.lanmeno.dsclient.ui.mode.data.review
{
    public class JobData : IData
    {

        public virtual string m_TaskID
        {
            get;
        }

        public virtual string m_JobType
        {
            get;
        }

        public virtual string m_RedirectTag
        {
            get;
        }

        /// <summary>
        /// 建立多筆工作時會依照該值來給TRJOB的value0
        /// </summary>
		public virtual int m_OperationType
		{
            get;
		}

        public virtual string m_RequestTime
        {
            get;
        }

        public virtual string m_Requester
        {
            get;
        }

        public virtual string m_RequestGroup
        {
            get;
        }

        public virtual string m_Reason
        {
            get;
        }

        public virtual string m_Tooltip
        {
            get;
        }

        public String getJobType()
        {
            return m_JobType;
        }

        public String getRequestTime()        
        {
			return m_RequestTime;
        }
        public String getRequester()
        {
            return m_Requester;
        }

        /// <summary>
        /// Forwards m_RequestGroup, the group that started the request.
        /// </summary>
        public String getStartGroup()
        {
            return m_RequestGroup;
        }

        public String getReason()
        {
            return m_Reason;
        }
    }
}
