/*
 * Describes a review action on one task. actionType takes the approve or reject string, and
 * operationType takes one of the three operation codes. These codes are the values the JobData
 * subclasses return from m_OperationType: 0 offline agent, 1 decryption, 2 free viewer.
 */
using DSUI.com.lanmeno.dsclient.ui.mode.data.review;

namespace DSUI.com.lanmeno.dsclient.ui.mode.data.review
{
    public class ReviewMultiFormsJsonObj
    {
        // 辨別該筆工作為何種工作
        public const int MANAGER_REVIEW_OPERATION_OFFLINEAGENT = 0;
        public const int MANAGER_REVIEW_OPERATION_DECRYPT = 1;
        public const int MANAGER_REVIEW_OPERATION_FREEVIEWER = 2;
        // 辨別受理或拒絕
        public const string MANAGER_REVIEW_ACTION_APPROVE = "approve";
        public const string MANAGER_REVIEW_ACTION_REJECT = "reject";

        public string taskID;
        public string actionType;
        public int operationType;
    }
}
