using System;
using System.Collections.Generic;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.util;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch.job
{
    /// <summary>
    /// The jobs of a settings file: every section other than [DSBatchTool] whose JobType names a
    /// job (Encrypt, Decrypt, FixFreeViewerFile, ScanAppConfig, ShiftSeal3, ChangeKey), in file
    /// order. A job already marked as done is left out.
    /// </summary>
    public class JobCtrl
    {
        public List<Job_Base> jobList = new List<Job_Base>();

        public static Job_Base factoryJob(string jobType)
        {
            switch (jobType)
            {
                case "Encrypt": return new Job_Encrypt();
                case "Decrypt": return new Job_Decrypt();
                case "FixFreeViewerFile": return new Job_FixFreeViewerFile();
                case "ScanAppConfig": return new Job_ScanAppConfig();
                case "ShiftSeal3": return new Job_ShiftSeal3();
                case "ChangeKey": return new Job_ChangeKey();
            }
            return null;
        }

        public void loadJobs(string filename)
        {
            string[] sections = BatchIniCtrl.getInstance().iniApi.getPrivateProfileSectionNames(filename);
            if (sections == null) return;

            foreach (string section in sections)
            {
                if (section == "DSBatchTool") continue;

                string jobType = BatchIniCtrl.getInstance().iniApi.getPrivateProfileString(section, "JobType", "", filename, 1024);
                Job_Base job = factoryJob(jobType);
                if (job == null)
                {
                    Logger.getInstance().logMsg("[JobCtrl] unknown JobType ({0}) in [{1}].", jobType, section);
                    continue;
                }

                job.loadJobFromIni(section, filename);
                if (job.checkEnd())
                {
                    Logger.getInstance().logMsg("[JobCtrl] [{0}] is already completed.", section);
                    continue;
                }
                jobList.Add(job);
            }
        }
    }
}
