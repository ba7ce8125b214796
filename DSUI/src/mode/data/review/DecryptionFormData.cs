/*
 * A decryption review job as deserialized by JobDataList, exposing its fields through the JobData
 * overrides so all job kinds can be listed alike. The requester reads as account then name in
 * parentheses, e.g. "acct(name)". The operation type is MANAGER_REVIEW_OPERATION_DECRYPT, and the
 * redirect tag is a fixed form name.
 */
using DSShared.com.lanmeno.dsclient.user;

namespace DSUI.com.lanmeno.dsclient.ui.mode.data.review
{
    public class DecryptionFormData : JobData
    {
        public string taskID;               // TASK ID
        public string userAccountID;        // 使用者帳號
        public string requestTime;          // 請求時間
        public string userName;             // 使用者名稱
        public string ipAddr;
        public string hostID;
        public string demandDate;           // 需求日期
        public string reason;               // 申請原因
        public DecryptionFileItemVO[] fileItems;
        public string startGroup;           // 2013/09/24新增群組資訊



        public override string m_JobType
        {
            get
            {
                return GUICtrl.getInstance().getResString("JobData_Str2");
            }
        }

        public override string m_RedirectTag
        {
            get
            {
                return "ReviewDecryptForm";
            }
        }

        public override int m_OperationType
        {
            get
            {
                return ReviewMultiFormsJsonObj.MANAGER_REVIEW_OPERATION_DECRYPT;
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
                if (fileItems == null || fileItems.Length == 0)
                {
                    return "";
                }
                else
                {
                    string tooltip = "";
                    // Lists at most the first three clientFilePath values, one per line. With
                    // fewer than three items the loop returns early. With three or more a final
                    // "..." line is added, so exactly three items also end with "...".
                    for (int i = 0; i < 3; i++ )
                    {
                        if (i < fileItems.Length)
                        {
                            if (tooltip.Length != 0)
                            {
                                tooltip += "\n";
                            }
                            tooltip += fileItems[i].clientFilePath;
                        }
                        else
                        {
                            return tooltip;
                        }
                    }
                    tooltip += "\n";
                    tooltip += "...";
                    return tooltip;
                }

            }
        }
    }
}
