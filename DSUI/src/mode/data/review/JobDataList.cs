/*
 * Deserializes the review job list from JSON into three arrays, one per job kind, and keeps the
 * raw text for change detection. Instances compared with isChange should come from
 * ParseJsonString, since only it sets jsonStr.
 */
using System;
using System.Collections.Generic;
using DSUI.com.lanmeno.dsclient.ui.mode.data.review;
using Newtonsoft.Json;

namespace DSUI.com.lanmeno.dsclient.ui.mode.data.review
{
    public class JobDataList
    {
        public OfflineAgentFormData[] OfflineAgentForms;
        public DecryptionFormData[] DecryptionForms;
        public FreeViewerFormData[] FreeViewerForms;

        public string jsonStr;

        public static JobDataList ParseJsonString(string jsonStr)
        {
            // Malformed JSON makes JsonConvert throw, and the exception passes to the caller.
            JobDataList ret = JsonConvert.DeserializeObject<JobDataList>(jsonStr);
            ret.jsonStr = jsonStr;
            return ret;
        }

        /// <summary>
        /// Appends without clearing, in the order offline agent, decryption, free viewer; null
        /// arrays are skipped.
        /// </summary>
        public void getJobDataList(List<JobData> list)
        {
            if (OfflineAgentForms != null)
            {
                list.AddRange(OfflineAgentForms);
            }
            if (DecryptionForms != null)
            {
                list.AddRange(DecryptionForms);
            }
            if (FreeViewerForms != null)
            {
                list.AddRange(FreeViewerForms);
            }
        }

        /// <summary>
        /// Compares the raw JSON text, so identical data with different spacing or field order
        /// still counts as a change.
        /// </summary>
        public bool isChange(JobDataList list)
        {
            if (this.jsonStr.Equals(list.jsonStr))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the total number of jobs rather than a flag; null and empty arrays add 0, so 0
        /// means no jobs.
        /// </summary>
        public int hasJobs()
        {
            int count = 0;
            if (OfflineAgentForms != null && OfflineAgentForms.Length != 0)
            {
                count += OfflineAgentForms.Length;
            }
            if (DecryptionForms != null && DecryptionForms.Length != 0)
            {
                count += DecryptionForms.Length;
            }
            if (FreeViewerForms != null && FreeViewerForms.Length != 0)
            {
                count += FreeViewerForms.Length;
            }
            return count;
        }

    }
}
