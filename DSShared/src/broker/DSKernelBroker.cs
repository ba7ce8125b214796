/*
 * Drives a native kernel-side library through P/Invoke, grouping the calls into steps for the
 * agent and for the UI. Every public method first checks isOsrSupport and returns with nothing
 * done when it is false. The agent steps set the private key and exclude mode, load
 * per-application policy items, and clear everything on stop. The UI steps replace the exclude
 * path list and clear state on logout or exit. The return values of the native calls are not
 * checked by any caller here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using DSShared.DS.Utils.Elven;

using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.policy;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSShared.com.lanmeno.dsclient.broker
{
    public class DSKernelBroker
    {
        [DllImport("DSKernelBroker.x86.dll")]
        public static extern bool AppConfig_SetPathToKernel([MarshalAs(UnmanagedType.LPTStr)] String appName);
        [DllImport("DSKernelBroker.x86.dll")]
        public static extern bool AppConfig_SetAllPathToKernel();
        [DllImport("DSKernelBroker.x86.dll")]
        public static extern bool AppConfig_CleanAllKernelPath();

        /// <summary>
        /// Each call adds one policy item made of an application name, a hash string, an extension
        /// and an access mask. agent_SetPolicy passes an empty hash.
        /// </summary>
        [DllImport("DSKernelBroker.x86.dll")]
        public static extern int SecuDll_PolicyAddItem([MarshalAs(UnmanagedType.LPTStr)] String appName,
        [MarshalAs(UnmanagedType.LPTStr)] String hashCode,
        [MarshalAs(UnmanagedType.LPTStr)] String ext, UInt32 acl);
        [DllImport("DSKernelBroker.x86.dll")]
        public static extern int SecuDll_PolicyClearItem();

        [DllImport("DSKernelBroker.x86.dll")]
        public static extern int SecuDll_SetExcludeMode(bool is_exclude_mode);
        [DllImport("DSKernelBroker.x86.dll")]
        public static extern int SecuDll_AddExcludeItem([MarshalAs(UnmanagedType.LPTStr)] String path);
        [DllImport("DSKernelBroker.x86.dll")]
        public static extern int SecuDll_ClearExcludeItems();
        [DllImport("DSKernelBroker.x86.dll")]
        public static extern int SecuDll_SetPrivateKey([MarshalAs(UnmanagedType.LPTStr)] String privateKey);

#region Agent (client_agent.exe)

        /// <summary>
        /// Expected to run before policies and exclude paths are loaded, because it sets the key
        /// and the mode the other calls operate under.
        /// </summary>
        public static void agent_InitAgent(DSSettingCtrl dsSettingCtrl, String privateKey)
        {
            if (!dsSettingCtrl.isOsrSupport()) return;

            Logger.getInstance().logMsg("[agent_InitAgent] doing...");

            DSKernelBroker.SecuDll_SetPrivateKey(privateKey);
            // Exclude mode is turned on only when elven_OsrExcludeMode is exactly 1, and any other
            // value turns it off.
            DSKernelBroker.SecuDll_SetExcludeMode(dsSettingCtrl.elven_OsrExcludeMode == 1);

            Logger.getInstance().logMsg("[agent_InitAgent] end.");
        }

        /// <summary>
        /// Runs the same three clears, in the same order, as ui_Logout and ui_Exit: policy items,
        /// kernel paths, then exclude items.
        /// </summary>
        public static void agent_StopAgent(DSSettingCtrl dsSettingCtrl)
        {
            if (!dsSettingCtrl.isOsrSupport()) return;

            Logger.getInstance().logMsg("[agent_StopAgent] doing...");

            DSKernelBroker.SecuDll_PolicyClearItem();

            DSKernelBroker.AppConfig_CleanAllKernelPath();

            DSKernelBroker.SecuDll_ClearExcludeItems();

            Logger.getInstance().logMsg("[agent_StopAgent] end.");
        }

        /// <summary>
        /// Replaces the kernel policy set with the server's policies, keeping only those whose
        /// application is in the console process list.
        /// </summary>
        public static void agent_SetPolicy(DSSettingCtrl dsSettingCtrl, ClientStub_CSharp.SecurityPolicys serverPolicy)
        {
            if (!dsSettingCtrl.isOsrSupport()) return;

            Logger.getInstance().logMsg("[agent_SetPolicy] doing...");

            // The old paths and items are cleared before the null check, so a null or empty server
            // policy leaves the kernel with no policies at all.
            DSKernelBroker.AppConfig_CleanAllKernelPath();
            DSKernelBroker.SecuDll_PolicyClearItem();
            Logger.getInstance().logMsg("[agent_SetPolicy] end.(1)");

            if (serverPolicy == null || serverPolicy.Policys == null || serverPolicy.Policys.Length == 0)
                return;

            // One try wraps the whole loop, so an exception on one policy, such as a null name or
            // extension, also skips every policy after it.
            try
            {
                foreach (ClientStub_CSharp.SecurityPolicy p in serverPolicy.Policys)
                {
                    // 判斷是否為 Osr Console Process
                    if (ProcessListCtrl.getInstance().isConsoleProcessList(p.ApplicationName))
                    {
                        uint accessMask = (uint)p.AccessFlags;

                        // Bit 64 is removed from the mask passed to the kernel. For example,
                        // AccessFlags 71 becomes 7, and 7 stays 7.
                        if ((p.AccessFlags & 64) != 0)
                        {
                            accessMask -= 64;
                        }

                        Logger.getInstance().logMsg("[agent_SetPolicy] 判斷為 Osr Console app, 將 SecurityPolicy 打入 Kernel.("
                                                    + p.ApplicationName + ", "
                                                    + accessMask + ")");

                        // The name and extension are uppercased for the policy item, but the path
                        // call on the next line receives the name in its original case.
                        DSKernelBroker.SecuDll_PolicyAddItem(p.ApplicationName.ToUpper(), "", p.ExtensionName.ToUpper(), accessMask);
                        DSKernelBroker.AppConfig_SetPathToKernel(p.ApplicationName);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }


            Logger.getInstance().logMsg("[agent_SetPolicy] end.(2)");
        }

#endregion


#region UI (DSShellRibbon.exe, DSShellExt.exe)

        /// <summary>
        /// Replaces the kernel exclude list with the given paths. The list must not be null, since
        /// the foreach here is outside any try.
        /// </summary>
        public static void ui_SetWorkingPath(DSSettingCtrl dsSettingCtrl, List<String> list, bool isNormalize)
        {
            if (!dsSettingCtrl.isOsrSupport()) return;

            Logger.getInstance().logMsg("[ui_SetWorkingPath] doing...");

            // InitNormalize runs once before the loop, so every Normalize call in the loop runs
            // after it.
            if (isNormalize)
            {
                PathUtil.InitNormalize();
            }

            // A path whose normalization throws is logged and dropped, while the rest are still
            // applied. When isNormalize is false, paths are passed through unchanged.
            List<String> normalizedList = new List<string>();
            foreach (string path in list)
            {
                try
                {
                    string realPath = path;
                    if (isNormalize) realPath = PathUtil.Normalize(path);
                    normalizedList.Add(realPath);
                }
                catch (Exception ex)
                {
                    Logger.getInstance().logException(ex);
                    continue;
                }
            }

            // The clear happens only after every path is normalized, so the old list stays in
            // place while normalization is under way.
            DSKernelBroker.SecuDll_ClearExcludeItems();
            foreach (string path in normalizedList)
            {
                DSKernelBroker.SecuDll_AddExcludeItem(path);
            }

            Logger.getInstance().logMsg("[ui_SetWorkingPath] end.");
        }

        public static void ui_Logout(DSSettingCtrl dsSettingCtrl)
        {
            if (!dsSettingCtrl.isOsrSupport()) return;

            Logger.getInstance().logMsg("[ui_Logout] doing...");

            DSKernelBroker.SecuDll_PolicyClearItem();

            DSKernelBroker.AppConfig_CleanAllKernelPath();

            DSKernelBroker.SecuDll_ClearExcludeItems();

            Logger.getInstance().logMsg("[ui_Logout] end.");
        }

        public static void ui_Exit(DSSettingCtrl dsSettingCtrl)
        {
            if (!dsSettingCtrl.isOsrSupport()) return;

            Logger.getInstance().logMsg("[ui_Exit] doing...");


            DSKernelBroker.SecuDll_PolicyClearItem();

            DSKernelBroker.AppConfig_CleanAllKernelPath();

            DSKernelBroker.SecuDll_ClearExcludeItems();

            Logger.getInstance().logMsg("[ui_Exit] end.");
        }


        #endregion
    }
}
