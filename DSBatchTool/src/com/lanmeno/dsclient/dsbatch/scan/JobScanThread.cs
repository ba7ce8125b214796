using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DSShared.com.lanmeno.dsclient.@file;
using DSShared.com.lanmeno.dsclient.util;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.job;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.ui;
using Logger = DSBatchTool.com.lanmeno.dsclient.dsbatch.util.Logger;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch.scan
{
    /// <summary>
    /// Runs the loaded jobs one after another: each job's files (its Path, or every file under it
    /// when it is a folder) are counted, then handed to scanFile, and the job's end action runs
    /// when all are done. With IsLowCpuDoIt each file waits until the CPU usage is below
    /// ScanWithCUPIdle percent, looking again every ScanWithCUPIdle_Interval ms. A cancelled job
    /// gets no end action.
    /// </summary>
    public class JobScanThread
    {
        public static int ScanWithCUPIdle = 50;
        public static int ScanWithCUPIdle_Interval = 1000;

        public ManualResetEvent cancelEvent = new ManualResetEvent(false);

        private JobScanForm form;
        private CPUUsageThread cpuUsageThread;
        private Thread threadInstance;

        /// <summary>
        /// Files of the current job by scanFile's result: done, failed, skipped, filtered out.
        /// </summary>
        public int[] resultCount = new int[4];

        public JobScanThread(JobScanForm form)
        {
            this.form = form;
        }

        public void startThread()
        {
            threadInstance = new Thread(new ThreadStart(run));
            threadInstance.IsBackground = true;
            threadInstance.Start();
        }

        public void cancel()
        {
            cancelEvent.Set();
        }

        public bool isCancel()
        {
            return cancelEvent.WaitOne(0);
        }

        public void run()
        {
            if (BatchIniCtrl.getInstance().isLowCpuDoIt)
            {
                cpuUsageThread = new CPUUsageThread();
                cpuUsageThread.startThread();
            }

            foreach (Job_Base job in GUICtrl.getInstance().jobCtrl.jobList)
            {
                if (isCancel()) break;
                scanJob(job);
            }

            if (cpuUsageThread != null) cpuUsageThread.stopThread();

            form.scanFinished(isCancel());
        }

        private void scanJob(Job_Base job)
        {
            List<FileData> files = listFiles(job.path);
            int total = 0;
            foreach (FileData f in files)
            {
                if (job.countFile(f)) total++;
            }

            resultCount = new int[4];
            form.setJob(job.jobName, total);
            if (BatchIniCtrl.getInstance().log)
            {
                Logger.getInstance().logMsg("[{0}] start. ({1}, {2} files)", job.jobName, job.path, total);
            }

            int count = 0;
            foreach (FileData f in files)
            {
                if (cpuUsageThread != null &&
                    cpuUsageThread.waitForCPULow(cancelEvent, ScanWithCUPIdle, ScanWithCUPIdle_Interval) != 0)
                {
                    break;
                }
                if (isCancel())
                {
                    if (BatchIniCtrl.getInstance().log)
                    {
                        Logger.getInstance().logMsg("[{0}] cancel.", job.jobName);
                    }
                    return;
                }

                form.setFile(f.Path);
                int result;
                try
                {
                    result = job.scanFile(f);
                }
                catch (Exception ex)
                {
                    Logger.getInstance().logMsg("[{0}] failed. ({1})", job.jobName, f.Path);
                    Logger.getInstance().logException(ex);
                    result = 1;
                }
                resultCount[result]++;
                if (job.countFile(f)) count++;
                form.setProgress(count, total, resultCount);
            }

            if (isCancel()) return;

            job.doEndAction();
            if (BatchIniCtrl.getInstance().log)
            {
                Logger.getInstance().logMsg("[{0}] end. (success={1}, failed={2}, skipped={3}, filtered={4})",
                    job.jobName, resultCount[0], resultCount[1], resultCount[2], resultCount[3]);
            }
        }

        private static List<FileData> listFiles(string path)
        {
            List<FileData> files = new List<FileData>();
            try
            {
                if (File.Exists(path))
                {
                    files.Add(new FileData(new FileInfo(path)));
                }
                else if (Directory.Exists(path))
                {
                    foreach (string f in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    {
                        files.Add(new FileData(new FileInfo(f)));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
            return files;
        }
    }
}
