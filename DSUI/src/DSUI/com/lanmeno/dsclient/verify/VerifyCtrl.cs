/*
 * Startup verification helpers that return 0 on success; the WMI and service checks return -1 on
 * failure. UI-mode validity is delegated to a UIMode built from the initial UI-mode setting. WMI
 * is probed by querying Win32_NetworkAdapterConfiguration, and the two DS service executables are
 * searched for among running processes. The WMI and service checks show a message box through
 * GUICtrl's dsFormLib before returning -1. VerifyCtrl is reached through the static thisInstance,
 * as its constructor is protected.
 */
namespace DSUI.com.lanmeno.dsclient.verify
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Management;
    using com.lanmeno.dsclient.ui;
    using com.lanmeno.dsclient.ui.mode.uimode;
    using DSShared.com.lanmeno.dsclient.util;

    /// <summary>
    /// Class CheckItem
    /// </summary>
    public class CheckItem
    {
        //  property
        public string name;
        /// <summary>
        /// Starts false and is set once any running process matches name.
        /// </summary>
        public bool isCheck;

        /// <summary>
        /// Constructor
        /// </summary>
        public CheckItem(string n)
        {
            this.name = n;
            this.isCheck = false;
        }
    }

    /// <summary>
    /// Verify.
    /// </summary>
    public class VerifyCtrl
    {
        //  Variable
        public static VerifyCtrl thisInstance = new VerifyCtrl();

        protected VerifyCtrl()
        {
        }

        /// <summary>
        /// Verify UI Mode is Valid.
        /// </summary>
        /// <returns>pass return 0, otherwise return -1;</returns>
        public int verifyUIMode()
        {
            // Builds a fresh UIMode from init_UI_Mode on each call and returns its verifyUIMode
            // result unchanged.
            return UIMode.factoryUIMode(GUICtrl.getInstance().dsSettingCtrl.init_UI_Mode).verifyUIMode();
        }

        /// <summary>
        /// Verify WMI is Valid, 
        /// </summary>
        /// <returns>pass return 0, otherwise return -1;</returns>
        public int verifyWMI()
        {
            #region Verify WMI

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
                // The collection is never used. The probe passes whenever construction and
                // GetInstances return without throwing.
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();
            }
            catch (Exception ex)
            {
                GUICtrl.getInstance().dsFormLib.showExceptionMsgBox("驗証 WMI 相關元件失敗, 無法啟動 D-Security.", ex);
                return -1;
            }
            #endregion

            return 0;
        }

        /// <summary>
        /// Verify All DS Service(DSDeployService and DSUpdateService), 
        /// </summary>
        /// <returns>pass return 0, otherwise return -1;</returns>
        public int verifyDSService()
        {
            #region Verify DS Service
            List<CheckItem> checkList = new List<CheckItem>();
            checkList.Add(new CheckItem("DSDeployService.exe"));
            checkList.Add(new CheckItem("DSUpdateService.exe"));

            Process[] localAll = Process.GetProcesses();
            for (int i = 0; i < localAll.Length; i++)
            {
                Process p = localAll[i];
                try
                {
                    String processName = p.ProcessName;
                    // The normalised name is compared with each item ignoring case. The break
                    // means one process marks at most one item.
                    processName = GUtilCtrl.getInstance().getProcessNameExe(processName);

                    foreach (CheckItem ci in checkList)
                    {
                        if (ci.name.ToLower().Equals(processName.ToLower()))
                        {
                            ci.isCheck = true;
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Only the first service not found is reported, and DSDeployService is checked before
            // DSUpdateService. A process whose name cannot be read, such as one that has exited,
            // was skipped by the empty catch.
            foreach (CheckItem ci in checkList)
            {
                if (!ci.isCheck)
                {
                    GUICtrl.getInstance().dsFormLib.showSystemMsgBox("DSService(" + ci.name + ") 尚未啟動, 無法啟動 D-Security.");
                    return -1;
                }
            }
            #endregion

            return 0;
        }
    }
}
