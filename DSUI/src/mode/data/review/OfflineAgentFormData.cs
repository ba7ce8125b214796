/*
 * An offline-agent review job as deserialized by JobDataList. It has no file items, and its
 * JobData overrides expose the common request fields with operation type
 * MANAGER_REVIEW_OPERATION_OFFLINEAGENT and a fixed redirect tag.
 */
using DSShared.com.lanmeno.dsclient.user;
using DSShared.com.lanmeno.dsclient.fs;

namespace DSUI.com.lanmeno.dsclient.ui.mode.data.review
{
    public class OfflineAgentFormData : JobData
    {
        public string taskID;               // TASK ID
        public string userAccountID;        // 使用者帳號
        public string requestTime;          // 請求時間
        public string userName;             // 使用者名稱
        public string ipAddr;
        public string hostID;
        public string startGroup;
        public string startTime;            // 起始時間
        public string endTime;              // 結束時間
        public string reason;               // 理由

        public override string m_JobType
        {
            get
            {
                return GUICtrl.getInstance().getResString("JobData_Str1");
            }
        }

        public override int m_OperationType
        {
            get
            {
                return ReviewMultiFormsJsonObj.MANAGER_REVIEW_OPERATION_OFFLINEAGENT;
            }
        }

        public override string m_RedirectTag
        {
            get
            {
                return "ReviewOfflineAgentForm";
            }
        }

        public override string m_TaskID
        {
            get
            {
                return taskID;
            }
        }

        public override string m_RequestTime
        {
            get
            {
                return requestTime;
            }
        }

        public override string m_Requester
        {
            get
            {
                return userAccountID + "(" + userName + ")";
            }
        }

        public override string m_RequestGroup
        {
            get
            {
                return startGroup;
            }
        }

        public override string m_Reason
        {
            get
            {
                return reason;
            }
        }

        public override string m_Tooltip
        {
            get
            {
                // The tooltip shows the requested period instead of files: a resource label, a
                // colon, then startTime and endTime joined by " ~ ". For example, start S and end
                // E give "label:S ~ E", with both times used as received.
                return GUICtrl.getInstance().getResString("JobData_Str4") + ":" + startTime + " ~ " + endTime;
            }
        }

    }
}
