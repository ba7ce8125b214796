/*
 * Centralizes the client's reactions to session events so that modes deal only with display:
 * login, logout, exit, account deletion, working-directory updates and hooks run after file
 * operations. Login applies registry adjustments, repairs a stale proxy setting, runs the admin
 * and user logon scripts, signals the deploy service and adds route rules for applications named
 * in the server policy. Logout and exit remove those route rules and write two settings flags. The
 * only state is addedRouteRule: setRouteTable fills it with the rules that were added
 * successfully, and cleanRouteTable deletes exactly those and then empties it. Most steps catch
 * and log their own exceptions, so one failure does not stop the rest.
 */
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.broker;
using DSShared.com.lanmeno.dsclient.deploy;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.mode.online;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.reg;
using DSUI.com.lanmeno.dsclient.ui.sharepoint;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceProcess;

namespace DSUI.com.lanmeno.dsclient.ui
{
    /// <summary>
    /// 因為這一程式佈局的問題, 造成業務流程會依據 "模式" 來處理.
    /// 這就是造成程式混亂的關鍵, 很多事情靠硬編碼處理就不對了.
    /// 
    /// 此類別用來統一作業流程, 讓 "模式" 只剩下顯示問題.
    /// 不應該在 "模式" 中再做 "事件處理動作"
    /// 
    /// Version: 20160929
    /// 
    /// </summary>
    public class EventCtrl
    {

        /// <summary>
        /// Holds only the rules whose add call returned without throwing, so cleanup never tries to
        /// delete a rule that was never added.
        /// </summary>
        protected List<RouteSetting> addedRouteRule = new List<RouteSetting>();

        public EventCtrl()
        {

        }

        protected RouteSettingCtrl getRouteSetting()
        {
            // A missing route settings file yields null, which setRouteTable treats as nothing to
            // add; otherwise the shared RouteSettingCtrl singleton is returned.
            if (!File.Exists(Global.getWorkingConfigDirFile(Global.RouteSetting_Name)))
            {
                return null;
            }
            return RouteSettingCtrl.getInstance();
        }

        protected void setRouteTable()
        {
            // Cleared first so the list reflects only the rules added by this call.
            addedRouteRule.Clear();

            // Without a server policy list there is nothing to match against, so no routes are
            // added.
            if (NetCtrl.getInstance().sessionData.serverPolicy == null ||
                NetCtrl.getInstance().sessionData.serverPolicy.Policys == null)
            {
                return;
            }

            RouteSettingCtrl routes = getRouteSetting();
            if (routes == null)
            {
                return;
            }

            foreach (SecurityPolicy p in NetCtrl.getInstance().sessionData.serverPolicy.Policys)
            {
                String processName = p.ApplicationName;
                // Application names with a "*\" prefix are matched by bare process name, so
                // "*\app.exe" is looked up as "app.exe".
                if (processName.StartsWith("*\\"))
                {
                    processName = processName.Substring(2);
                }

                // A null result means no route settings exist for this process, and the policy is
                // skipped.
                List<RouteSetting> list = routes.getRouteSettingByProcessName(processName);
                if (list != null)
                {

                    // 因為 DSDeployUI 啟動比較慢, 且後續作業會使用, 這裏直接操作

                    DSDeployUtil.getRemoteAliveObjWithTimeOut("127.0.0.1", "" + GUICtrl.getInstance().dsSettingCtrl.init_DeployPort, 1000);

                    // A rule is recorded only after addRouteRule returns; if it throws, the error
                    // is logged and the loop moves on to the next rule.
                    foreach (RouteSetting rs in list)
                    {
                        DSDebug.getInstance().logDebug("EventCtrl.setRouteTable", "Add Route Rule [" + rs.processName + "] [" + rs.targetIP + "] [" + rs.gatewayIP + "]");
                        try
                        {
                            GUICtrl.getInstance().deployCtrl.addRouteRule(rs.targetIP, rs.gatewayIP);
                            addedRouteRule.Add(rs);
                        }
                        catch (Exception err)
                        {
                            Logger.getInstance().logException(err);
                        }
                    }

                }
            }
        }

        protected void cleanRouteTable()
        {
            foreach (RouteSetting rs in addedRouteRule)
            {
                // Deletion passes only the target IP; the gateway stored with the rule is used
                // just for the debug line.
                DSDebug.getInstance().logDebug("EventCtrl.cleanRouteTable", "Clean Route Rule [" + rs.processName + "] [" + rs.targetIP + "] [" + rs.gatewayIP + "]");
                try
                {
                    GUICtrl.getInstance().deployCtrl.deleteRouteRule(rs.targetIP);
                }
                catch (Exception err)
                {
                    Logger.getInstance().logException(err);
                }
            }
            // Emptied even if some deletions threw, so a failed deletion is not retried by a later
            // call.
            addedRouteRule.Clear();
        }

        /**
        * 20161025 此功能為 MimicUI - 若Server被卸載, 要反應都登入的 userUI.
        */
        public void checkMimicFlag()
        {
            // Keeps the stored Mimic flag in step with whether the server still returns an agent
            // uninstall password. If the flag is already 33172, a null or empty password resets it
            // to 0, and a failed request leaves it unchanged.
            if (GUICtrl.getInstance().dsSettingCtrl.init_Mimic == 33172)
            {
                try
                {
                    String mimicPasswd = ClientStub.GetAgentUninstallPassword(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().webPath);
                    if (mimicPasswd == null || mimicPasswd.Length== 0)
                    {
                        GUICtrl.getInstance().dsSettingCtrl.write_Mimic(0);
                    }
                }
                catch (Exception ex)
                {
                    Logger.getInstance().logException(ex);
                }
            }
            else
            {
                // If the flag has any other value, a non-empty password sets 33172, while an empty
                // password or a failed request writes 0.
                try
                {
                    String mimicPasswd = ClientStub.GetAgentUninstallPassword(NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, NetCtrl.getInstance().webPath);
                    if (mimicPasswd != null && mimicPasswd.Length > 0)
                    {
                        GUICtrl.getInstance().dsSettingCtrl.write_Mimic(33172);
                    }
                    else
                    {
                        GUICtrl.getInstance().dsSettingCtrl.write_Mimic(0);
                    }
                }
                catch (Exception ex)
                {
                    Logger.getInstance().logException(ex);
                    GUICtrl.getInstance().dsSettingCtrl.write_Mimic(0);
                }
            }
        }

        public void ui_loadConfigFromDLP_complete()
        {
            // The taskbar message UI is reset before the deploy controller is told; an exception
            // from the deploy step is logged and not rethrown.
            GUICtrl.getInstance().dsFormLib.resetTaskbarMsgUI();

            try
            {
                GUICtrl.getInstance().deployCtrl.ui_loadConfigFromDLP_complete();
            }
            catch (Exception err)
            {
                Logger.getInstance().logException(err);
            }
        }

        public void ui_loginSuccess()
        {

            // 20150327 登入時將桌面檔案拖移關閉
            if (DSUI.com.lanmeno.dsclient.ui.property.DSSettingCtrl.getInstance().isTurn_Off_DragFullWindows())
            {
                GUtilCtrl.getInstance().switchDragFullWindows(false);
            }

            // These registry adjustments run on every login and sit outside any try block here, so
            // anything they throw leaves ui_loginSuccess before the later steps run.
            GUICtrl.getInstance().regCtrl.setDenyOffice2010_ProtectView();
            GUICtrl.getInstance().regCtrl.setDenyOffice2013_ProtectView();
            GUICtrl.getInstance().regCtrl.setDenyOffice2016_ProtectView();
            GUICtrl.getInstance().regCtrl.setAdobeReaderXI();
            GUICtrl.getInstance().regCtrl.setExplorer();

            // 檢查 ProxyServer 是否指向 DSClientProxy 的 127.0.0.1 port, 若是但 ClientProxyServer 沒有啟用, 則要修正
            try
            {
                // The proxy repair runs only when the client proxy is disabled; with it enabled,
                // the current proxy setting is left alone.
                if (ConfigListCtrl.getInstance().enableDSClientProxy())
                {
                    // do nothing
                }
                else
                {
                    String ProxyServerMatch = "http=127.0.0.1:" + GUICtrl.getInstance().dsSettingCtrl.init_DSClientProxy_Port
                    + ";https=127.0.0.1:" + GUICtrl.getInstance().dsSettingCtrl.init_DSClientProxy_Port;

                    // Read from the current user's Internet Settings key. A missing value gives
                    // null and no repair, and any exception inside this block is only logged.
                    String ProxyServer = (String)Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", false).GetValue("ProxyServer");
                    if (ProxyServer != null && ProxyServer == ProxyServerMatch)
                    {
                        Logger.getInstance().logMsg("[EventCtrl] 沒有啟用 DSClientProxy, 但 ProxyServer 確設定到 DSClientProxy, 試著修正.");

                        // The registry view follows the OS bitness: the 64-bit view on 64-bit
                        // systems, otherwise the 32-bit view.
                        NativeRegUtil regutil = NativeRegUtil.init_RegUtil_x86_View();
                        if (GUtilCtrl.getInstance().isX64System())
                        {
                            regutil = NativeRegUtil.init_RegUtil_x64_View();
                        }

                        Logger.getInstance().logMsg("[EventCtrl] fix ProxyServer: \"" + ProxyServer + "\" -> \"" + ConfigListCtrl.getInstance().DefaultProxy + "\"");
                        // ProxyServer and ProxyEnable are restored to ConfigListCtrl's defaults,
                        // with ProxyEnable written as a DWORD.
                        regutil.setValueEx(NativeRegUtil.HKEY_CURRENT_USER,
                        "Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings",
                        "ProxyServer",
                        ConfigListCtrl.getInstance().DefaultProxy,
                        RegistryValueKind.String);

                        Logger.getInstance().logMsg("[EventCtrl] fix ProxyEnable: " + ConfigListCtrl.getInstance().DefaultProxyEnable);
                        regutil.setValueEx(NativeRegUtil.HKEY_CURRENT_USER,
                        "Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings",
                        "ProxyEnable",
                        ConfigListCtrl.getInstance().DefaultProxyEnable,
                        RegistryValueKind.DWord);
                    }
                }
            }
            catch (Exception err)
            {
                Logger.getInstance().logException(err);
            }

            // Both fix-reg passes run one after the other, outside any try block.
            DSFixRegCtrl.getInstance().doDSFixReg();
            DSFixRegCtrl.getInstance().doDSFixReg_Admin();


            try
            {
                // The admin logon script is expanded into its temp file before the service is
                // signalled. ExecuteCommand then sends custom command 201 to the DSDeployService
                // service, and it throws if the service is missing or not running; that exception
                // is logged.
                ServiceController srl = new ServiceController("DSDeployService");
                GUICtrl.getInstance().scriptMgr.expendScriptFileToTmp(
                            Global.getWorkingConfigDirFile(Global.DSLogonScript_Admin),
                            Global.getWorkingConfigDirFile(Global.DSLogonScript_Admin_Tmp));

                srl.ExecuteCommand(201);
            }
            catch (Exception err)
            {
                Logger.getInstance().logException(err);
            }

            // The user logon script runs only after the admin script has been expanded and the
            // service signalled, or after that attempt failed.
            GUICtrl.getInstance().scriptMgr.doLogonScript();

            try
            {
                // Route rules are added near the end of login, and a failure is logged without
                // affecting the Mimic check.
                setRouteTable();
            }
            catch (Exception err)
            {
                Logger.getInstance().logException(err);
            }

            // 20161025 此功能為 MimicUI - 若Server被卸載, 要反應都登入的 userUI.
            if (GUICtrl.getInstance().modeCtrl != null && GUICtrl.getInstance().modeCtrl is OnlineMC)
            {
                // 再去網頁取得 "卸載 password" 是否為空.
                checkMimicFlag();
            }
        }

        /// <summary>
        /// Reverses login in order: kernel logout, client monitor stop and user logout script
        /// first, then the admin logout script is expanded and command 202 sent, then route rules
        /// are removed and the two settings flags are written.
        /// </summary>
        public void ui_Logout_atWorkingDialog()
        {
            // 還是有需要做, 用以善後工作, not logout.
            DSKernelBroker.ui_Logout((DSShared.com.lanmeno.dsclient.property.DSSettingCtrl)GUICtrl.getInstance().dsSettingCtrl);

            // Mimic
            ClientMonitorBroker.getInstance().stopClientMonitor();


            GUICtrl.getInstance().scriptMgr.doLogoutScript();

            try
            {
                ServiceController srl = new ServiceController("DSDeployService");
                GUICtrl.getInstance().scriptMgr.expendScriptFileToTmp(
                            Global.getWorkingConfigDirFile(Global.DSLogoutScript_Admin),
                            Global.getWorkingConfigDirFile(Global.DSLogoutScript_Admin_Tmp));
                // If the service is absent or stopped, this throws and is logged, and route
                // cleanup still runs.
                srl.ExecuteCommand(202);
            }
            catch (Exception err)
            {
                Logger.getInstance().logException(err);
            }

            try
            {
                // Removes only the rules recorded by setRouteTable during this session.
                cleanRouteTable();
            }
            catch (Exception err)
            {
                Logger.getInstance().logException(err);
            }

            // 2018: 清除 flag. 不讓 Ntfs reload.
            GUICtrl.getInstance().dsSettingCtrl.write_DisableDSSysHook(true);

            // 2018: Turn DSC off.
            GUICtrl.getInstance().dsSettingCtrl.write_DSC(false);

        }

        /// <summary>
        /// Exit, as shown here, runs no logout scripts and sends no service command. It calls the
        /// kernel exit, clears the vault application list, removes route rules and writes the same
        /// two flags as logout.
        /// </summary>
        public void ui_Exit()
        {
            DSKernelBroker.ui_Exit((DSShared.com.lanmeno.dsclient.property.DSSettingCtrl)GUICtrl.getInstance().dsSettingCtrl);

            try
            {
                // A failure here is logged, and route cleanup and flag writes still run.
                DSClibInterface.getInstance().DSVault_SecuAppsClear();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }

            try
            {
                cleanRouteTable();
            }
            catch (Exception err)
            {
                Logger.getInstance().logException(err);
            }

            // 2018: 清除 flag. 不讓 Ntfs reload.
            GUICtrl.getInstance().dsSettingCtrl.write_DisableDSSysHook(true);

            // 2018: Turn DSC off.
            GUICtrl.getInstance().dsSettingCtrl.write_DSC(false);
        }

        public void ui_AccountDelete()
        {
            Logger.getInstance().logMsg("[記錄] 收到 Server Account Delete 訊息, 自動登出 DSClient.");

            // Each of the three deletes has its own try, so one failure does not skip the others;
            // File.Delete does not throw when the file is simply absent.
            try
            {
                File.Delete(GUtilCtrl.getInstance().getUserSettingPath(Global.BelroVioPolicyFile));
            }
            catch (Exception)
            {
                // do nothing
            }
            try
            {
                File.Delete(GUtilCtrl.getInstance().getUserSettingPath(Global.SessionPolicyFile));
            }
            catch (Exception)
            {
                // do nothing
            }
            try
            {
                File.Delete(Global.getWorkingConfigDirFile(Global.SessionPolicyFile));
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        public void workingDir_firest_ReloadOldAvailableList(List<String> firstAvailableList)
        {

            // 這要更新 kernel 的 DSavailable.txt 檔案.
            DSKernelBroker.ui_SetWorkingPath((DSShared.com.lanmeno.dsclient.property.DSSettingCtrl)GUICtrl.getInstance().dsSettingCtrl, firstAvailableList, true);

            // 20151202
            // Mimic 更新 availablelist
            ClientMonitorBroker.getInstance().updateClientMonitor(firstAvailableList);

            // 這也要更新 agent 的 purify 檔案.
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().ui_writeAvailableList();
        }

        public void workingDir_prepareList(List<String> list)
        {
            // 20160408 要除去 UNC 開頭的路徑( \\xxx\yyy )
            SharePointCtrl.getInstance().addSystemWorkingPath(list);
        }

        public void workingDir_writeFile(List<String> list, bool isKernelNormalize)
        {

            // 這要更新 kernel 的 DSavailable.txt 檔案.
            try
            {
                DSKernelBroker.ui_SetWorkingPath((DSShared.com.lanmeno.dsclient.property.DSSettingCtrl)GUICtrl.getInstance().dsSettingCtrl, list, isKernelNormalize);
            }
            catch (Exception err)
            {
                Logger.getInstance().logException(err);
            }

            // 20151202
            // Mimic 更新 availablelist
            ClientMonitorBroker.getInstance().updateClientMonitor(list);

            // 這也要更新 agent 的 purify 檔案.
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().ui_writeAvailableList();
        }

        /// <summary>
        /// Only the agent's copy of the available list is rewritten; the kernel and monitor are not
        /// touched here.
        /// </summary>
        public void workingDir_DeleteAvailableFile()
        {

            // 這也要更新 agent 的 purify 檔案.
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().ui_writeAvailableList();
        }

        public void event_after_EncryptFile(String dst_filename)
        {
            // A backup of the encrypted output is triggered only when the backup server is
            // enabled, and any error is logged rather than thrown.
            try
            {
                if (BackupServerCtrl.getInstance().EnableBackupServer)
                {
                    GUICtrl.getInstance().deployCtrl.triggerBackupFile(dst_filename);
                }
            }
            catch (Exception err)
            {
                Logger.getInstance().logException(err);
            }
        }

        public void event_after_AuthorizeFile(String dst_filename)
        {
            // Handled the same way as encryption: the authorized file is backed up only if the
            // backup server is enabled.
            try
            {
                if (BackupServerCtrl.getInstance().EnableBackupServer)
                {
                    GUICtrl.getInstance().deployCtrl.triggerBackupFile(dst_filename);
                }
            }
            catch (Exception err)
            {
                Logger.getInstance().logException(err);
            }
        }

        /// <summary>
        /// Decrypted output is not backed up; this hook and the other empty hooks below do nothing.
        /// </summary>
        public void event_after_DecryptFile(String dst_filename)
        {
            // reserved
        }

        public void event_after_ExchangeFile(String dst_filename)
        {
            // reserved
        }

        public void event_after_OutofVaultEncrypt(String dst_filename)
        {
            // Out-of-vault encryption also triggers a backup when the backup server is enabled,
            // but out-of-vault decryption does not.
            try
            {
                if (BackupServerCtrl.getInstance().EnableBackupServer)
                {
                    GUICtrl.getInstance().deployCtrl.triggerBackupFile(dst_filename);
                }
            }
            catch (Exception err)
            {
                Logger.getInstance().logException(err);
            }
        }

        public void event_after_OutofVaultDecrypt(String dst_filename)
        {
            // reserved
        }

        public void event_after_DLPServerIPUpdate()
        {
            // reserved
        }

    }

}
