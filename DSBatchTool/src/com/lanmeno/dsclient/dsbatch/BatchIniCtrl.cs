/*
 * Holds the batch tool's run options, read from the DSBatchTool section of the ini named on the
 * command line, plus the key and token Main copies from the arguments. The object lives inside
 * GUICtrl, and getInstance returns that same object.
 */
using System;
using System.Windows.Forms;



using DSBatchTool.com.lanmeno.dsclient.dsbatch;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.scan;

using DSShared.com.lanmeno.dsclient.property.ini;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch
{
    public class BatchIniCtrl
    {
        public NativeIniCtrl iniApi;

        public bool canCancel = false;
        public bool log = false;
        public bool trace = false;
        public bool isLowCpuDoIt = false;
        public bool batchTestMode = false;

        public static BatchIniCtrl getInstance()
        {
            return GUICtrl.getInstance().iniCtrl;
        }

        public String cmd_privateKey = "";
        /// <summary>
        /// Stays "0" when Main gets no third argument.
        /// </summary>
        public String cmd_writeToken = "0";
        public bool uiMode = true;

        public BatchIniCtrl()
        {
            iniApi = NativeIniCtrl.getInstance("utf-8");
        }
        /// <summary>
        /// Each key is looked up with the field's current value as the default, so an absent key
        /// keeps the built-in setting. Values must parse as True/False or as an integer, and any
        /// other text makes Convert throw. The last two keys set static fields on JobScanThread, so
        /// they apply process-wide.
        /// </summary>
        public void loadIni(String filename)
        {
            canCancel = Convert.ToBoolean(iniApi.getPrivateProfileString("DSBatchTool", "CanCancel", canCancel.ToString(), filename, 1024));
            log = Convert.ToBoolean(iniApi.getPrivateProfileString("DSBatchTool", "Log", log.ToString(), filename, 1024));
            trace = Convert.ToBoolean(iniApi.getPrivateProfileString("DSBatchTool", "Trace", trace.ToString(), filename, 1024));
            uiMode = Convert.ToBoolean(iniApi.getPrivateProfileString("DSBatchTool", "UIMode", uiMode.ToString(), filename, 1024));
            isLowCpuDoIt = Convert.ToBoolean(iniApi.getPrivateProfileString("DSBatchTool", "IsLowCpuDoIt", isLowCpuDoIt.ToString(), filename, 1024));
            batchTestMode = Convert.ToBoolean(iniApi.getPrivateProfileString("DSBatchTool", "BatchTestMode", batchTestMode.ToString(), filename, 1024));

            JobScanThread.ScanWithCUPIdle = Convert.ToInt32(iniApi.getPrivateProfileString("DSBatchTool", "ScanWithCUPIdle", "" + JobScanThread.ScanWithCUPIdle, filename, 1024));
            JobScanThread.ScanWithCUPIdle_Interval = Convert.ToInt32(iniApi.getPrivateProfileString("DSBatchTool", "ScanWithCUPIdle_Interval", "" + JobScanThread.ScanWithCUPIdle_Interval, filename, 1024));
        }

    }
}
