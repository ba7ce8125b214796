/*
 * A free-viewer review job as deserialized by JobDataList. Besides the common request fields, it
 * carries the request's validity window, key-file limit, open-count limit, password and locked MAC
 * address. The JobData overrides expose task ID, request time, requester as "account(name)", group
 * and reason, with operation type MANAGER_REVIEW_OPERATION_FREEVIEWER and a fixed redirect tag.
 */
using DSShared.com.lanmeno.dsclient.user;

namespace DSUI.com.lanmeno.dsclient.ui.mode.data.review
{
    public class FreeViewerFormData : JobData
    {
        public string taskID;               // TASK ID
        public string userAccountID;        // 使用者帳號
        public string requestTime;          // 請求時間
        public string userName;             // 使用者名稱
        public string ipAddr;
        public string hostID;
        public string startTime;            // 起始時間
        public string endTime;              // 結束時間
        public string hostIdsLmt;           // 限定的金鑰檔(多個主機以;隔開)
        public int openTimesLmt;            // 限定開啟次數
        public string reason;               // 理由
        public FreeViewerFileItemVO[] fileItems;
        public string startGroup;           // 2013/09/24新增群組資訊
        public string password;             // 2013/11/05 新增密碼
        public string lockedMacAddress;     // 2013/11/05 新增機碼資訊


        public override string m_JobType
        {
            get
            {
                return GUICtrl.getInstance().getResString("JobData_Str3");
            }
        }

        public override int m_OperationType
        {
            get
            {
                return ReviewMultiFormsJsonObj.MANAGER_REVIEW_OPERATION_FREEVIEWER;
            }
        }


        public override string m_RedirectTag
        {
            get
            {
                return "ReviewFreeViewerForm";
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
                    // Same tooltip rule as the decryption form: up to three clientFilePath lines,
                    // plus a "..." line whenever three or more items exist, e.g. items a, b, c, d
                    // give "a\nb\nc\n...".
                    for (int i = 0; i < 3; i++)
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
