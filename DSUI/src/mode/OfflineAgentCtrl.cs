/*
 * Runs the offline-agent license workflow for the client's online mode and decides whether the
 * locally stored policy license file may be used right now. Two shared flags,
 * canRequestOfflineAgent and canReturnOfflineAgentLicense, are filled from the server at login by
 * online_initLoginInfo and changed by the request, get and return flows; each flow then calls
 * showOfflineWorkMI, which turns the flags into enabled or disabled menu items. The request flows
 * open a single form registered on GUICtrl, give it this controller, and the form calls back into
 * the matching _Do method. The download-query methods share downloadList, which
 * online_downloadQuery creates and binds to the list view, so it must run before reload, download,
 * clean or auto-clean.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DSUI.com.lanmeno.dsclient.ui.mode.data;
using DSUI.com.lanmeno.dsclient.ui.mode.online;
using DSUI.com.lanmeno.dsclient.ui.form;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.policy;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;
using DSUI.com.lanmeno.dsclient.ui.net;
using ClientStub_CSharp;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using DSLib.com.lanmeno.dslib.form;
using static ClientStub_CSharp.ClientStub;

namespace DSUI.com.lanmeno.dsclient.ui.mode
{
    /// <summary>
    /// 離線代理作業 控制器</summary>
    /// <remarks>
    /// 2017.07.30: new.<br/>
    /// 2020.07.02: update.<br/>
    /// 2020.07.20: 加入通知離線代理過期時間的功能。</remarks>
    public class OfflineAgentCtrl
    {
        /// <summary>
        /// Starts true and is overwritten by online_initLoginInfo. When true, showOfflineWorkMI
        /// enables only the request item and disables both get and return.
        /// </summary>
        public bool canRequestOfflineAgent = true;
        /// <summary>
        /// Only matters while canRequestOfflineAgent is false. Then it picks which of return or get
        /// is enabled, and the other one is disabled.
        /// </summary>
        public bool canReturnOfflineAgentLicense = false;
        /// <summary>
        /// Target folder handed to every DownloadFile.downloadFile call. It is empty unless
        /// something outside these methods assigns it.
        /// </summary>
        public string outputFolder = "";
        /// <summary>
        /// Stays null until online_downloadQuery runs. That same instance is given to the list
        /// view, so later methods clear and refill it in place instead of replacing it, which keeps
        /// the view bound to it.
        /// </summary>
        public List<DownloadFile> downloadList;

        /// <summary> 取得現在時間（ 同步伺服器 ）。 </summary>
        /// <returns></returns>
        public static long getCurrentTime()
        {
            // Backend time, given in the same long time format that convertToCLongTime produces
            // for the local clock.
            long ct1 = GUICtrl.getInstance().regCtrl.queryCurrentTime();
            long ct2 = GUtilCtrl.getInstance().convertToCLongTime(DateTime.Now);
            // Whichever clock is later wins, so moving the local clock back cannot pull the
            // current time below the server's. Example: server 1000 and local 900 gives 1000;
            // server 900 and local 1000 gives 1000.
            return Math.Max(ct1, ct2);
        }

        public static DateTime getCurrentDateTime()
        {
            // Converts the synchronized long time back to a DateTime, using the inverse of the
            // utility's convertToCLongTime.
            return GUtilCtrl.getInstance().convertCToDateTime(getCurrentTime());
        }

        /// <summary> 檢查時間是否有異常的情況。 </summary>
        /// <returns></returns>
        public static bool isIllegalTime()
        {
            // 請求後端現在時間。
            long ct1 = GUICtrl.getInstance().regCtrl.queryCurrentTime();
            // 本機時間 + 5分鐘
            DateTime cld = DateTime.Now.AddMinutes(5);
            // The local time plus five minutes is put into the same long format as the server
            // time, so the two can be compared directly.
            long cl = GUtilCtrl.getInstance().convertToCLongTime(cld);
            // True only when the server is more than five minutes ahead of the local clock.
            // Example: local 10:00 becomes 10:05; server 10:06 gives true and server 10:04 gives
            // false. A local clock that runs ahead is never flagged.
            if (cl < ct1)
            {
                return true;
            }
            return false;
        }

        /// <summary> 檢查 file 檔是否已被歸還。 </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        /// <remarks>2021.06.22: new.</remarks>
        public static bool isReturnLicense(PolicyLicenseFile file)
        {
            // A null or empty licenseID skips both lookups, so such a file is never treated as
            // returned.
            if (file.licenseID != null && file.licenseID.Length != 0)
            {
                // 2021.06.22: 離線代理授權 的歸還檔中，是否存在。
                if (new ReturnListCtrl().returnTable.ContainsKey(file.licenseID))
                {
                    // A match in a freshly built ReturnListCtrl's returnTable is enough; the
                    // registry check below is not consulted.
                    return true;
                }
                // 2025.09.23: v7.0.2 最後一次歸還事件中紀錄的離線授權授權編號。
                string lastReturnID = new RegCtrl().queryLastReturnID();
                // Second source: the ID recorded by RegCtrl for the last return. The string must
                // match exactly, and a null or empty stored ID never matches.
                if (lastReturnID != null && lastReturnID.Length != 0 && lastReturnID == file.licenseID)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool isInOfflineTime()
        {
            PolicyLicenseFile file = new PolicyLicenseFile();
            // Reads the default license file for this session's hostID and winHostName. Any
            // nonzero result counts as not being in the offline window.
            int re = file.readFromFile(NetCtrl.getInstance().sessionData.hostID, NetCtrl.getInstance().sessionData.winHostName);
            if (re != 0)
            {
                // When the file cannot be read, false is returned without reaching the overload
                // that may delete files.
                return false;
            }
            return isInOfflineTime(file);
        }

        public static bool isInOfflineTime(string filename)
        {
            // Same as the parameterless overload, but the license file is opened from the given
            // path.
            PolicyLicenseFile file = new PolicyLicenseFile(filename);
            int re = file.readFromFile(NetCtrl.getInstance().sessionData.hostID, NetCtrl.getInstance().sessionData.winHostName);
            if (re != 0)
            {
                return false;
            }
            return isInOfflineTime(file);
        }

        /// <summary> 
        /// 判斷現在時間，是否是在 『 離線代理 』 的可操作時間內。</summary>
        /// <remarks>
        /// 2017.07.31: new.<br/>
        /// 2018.07.04: comfirm.<br/>
        /// 2021.06.22: update.</remarks>
        /// <returns></returns>
        public static bool isInOfflineTime(PolicyLicenseFile file)
        {
            // 離線代理授權 已經歸還，就需要將 離線授權檔 移除。
            if (isReturnLicense(file))
            {
                // Side effect: a license found to be returned is logged and its file deleted
                // before false is returned. Any caller, including showOfflineWorkMI, can therefore
                // remove the local license file.
                Logger.getInstance().logMsg("[注意] 發現已歸還的離線授權, 將進行清除.");
                file.deletePLF();
                return false;
            }
            // 現在時間
            DateTime st = GUtilCtrl.getInstance().convertCToDateTime(file.startTime);
            // startTime and endTime are stored in the same long format that GUtilCtrl converts.
            DateTime et = GUtilCtrl.getInstance().convertCToDateTime(file.endTime);
            // Uses the server-synchronized time, so a local clock set back cannot reopen an
            // expired window.
            DateTime ct = getCurrentDateTime();
            // Both bounds are inclusive. Example: with a start of 1 June 00:00:00 and an end of 3
            // June 23:59:59, a current time of exactly 3 June 23:59:59 still returns true.
            if (ct.Ticks >= st.Ticks && ct.Ticks <= et.Ticks)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the offline menu from the two flags and the local license file. Every flow that
        /// changes the flags calls this afterwards.
        /// </summary>
        public void showOfflineWorkMI()
        {
            Form1 form = GUICtrl.getInstance().mainForm;
            form.offlineWorkMI.Visible = true;
            form.offlineWorkMI.Enabled = true;
            form.toolStripSeparator2.Visible = true;

            // The info item is always hidden in this layout.
            form.offlineInfoMI.Visible = false;

            form.offlineRequestMI.Visible = true;
            form.offlineGetMI.Visible = true;
            form.offlineReturnMI.Visible = true;
            // 檢查是否可轉成離線
            bool inOfflineTime = OfflineAgentCtrl.isInOfflineTime();
            // Offered only while a readable, unreturned license is inside its time window. The
            // check may delete a returned license file.
            form.changeToOfflineMI.Visible = inOfflineTime;
            form.changeToOfflineMI.Enabled = inOfflineTime;
            // Always hidden in this layout.
            form.changeToOnlineMI.Visible = false;

            // State table: request=true gives get off and return off. request=false, return=true
            // gives return on and get off. request=false, return=false gives return off and get
            // on, which is the state right after a successful request.
            form.offlineRequestMI.Enabled = this.canRequestOfflineAgent;
            if (form.offlineRequestMI.Enabled)
            {
                form.offlineGetMI.Enabled = false;
                form.offlineReturnMI.Enabled = false;
            }
            else
            {
                form.offlineReturnMI.Enabled = this.canReturnOfflineAgentLicense;
                // Get and return are always opposite while requesting is disabled.
                form.offlineGetMI.Enabled = !form.offlineReturnMI.Enabled;
            }

            form.toolStripSeparator3.Visible = true;
            form.offlineOtherMI.Visible = true;
            form.offlineOtherMI.Enabled = true;

            // The download query is available regardless of the two flags.
            form.offlineDownloadMI.Visible = true;
            form.offlineDownloadMI.Enabled = true;
        }

        /// <summary>
        /// 還原 UI 預設值</summary>
        public static void initUI()
        {
            // Static reset that hides only the top-level offline items and the switch items; the
            // request, get and return items keep whatever state they had.
            Form1 form = GUICtrl.getInstance().mainForm;
            form.offlineWorkMI.Visible = false;
            form.toolStripSeparator2.Visible = false;
            form.offlineInfoMI.Visible = false;
            form.changeToOnlineMI.Visible = false;
            form.changeToOfflineMI.Visible = false;
        }

        public void online_setWorkingUI()
        {
            Form1 form = GUICtrl.getInstance().mainForm;
        }

        public void online_setWorkedUI()
        {
            Form1 form = GUICtrl.getInstance().mainForm;
        }

        /// <summary>
        /// 登入成功，設定 離線代理 的 UI。</summary>
        public void online_setLoginSuccessUI()
        {
            // Rebuilds the menu from the flags that online_initLoginInfo last set.
            showOfflineWorkMI();
        }

        public void online_initLoginInfo()
        {
            // Asks the server whether requesting is allowed and mirrors the answer as 1 or 0 into
            // uiSettingCtrl.
            canRequestOfflineAgent = NetCtrl.getInstance().canRequestOfflineAgent();
            GUICtrl.getInstance().uiSettingCtrl.sc_CanRequestOfflineAgent = canRequestOfflineAgent ? 1 : 0;
            PolicyLicenseFile file = new PolicyLicenseFile();
            int re = file.readFromFile(NetCtrl.getInstance().sessionData.hostID, NetCtrl.getInstance().sessionData.winHostName);
            // When the local license file is readable, its licenseID is sent with the
            // return-permission query; otherwise an empty string is sent.
            if (re == 0)
            {
                canReturnOfflineAgentLicense = NetCtrl.getInstance().canReturnOfflineAgentLicense(file.licenseID);
            }
            else
            {
                canReturnOfflineAgentLicense = NetCtrl.getInstance().canReturnOfflineAgentLicense("");
            }
            // Stored as 1 for true and 0 for false, the same encoding used for the request flag.
            GUICtrl.getInstance().uiSettingCtrl.sc_CanReturnOfflineAgentLicense = canReturnOfflineAgentLicense ? 1 : 0;
        }

        /// <summary> 申請 離線代理 授權作業。 </summary>
        /// <remarks>DLP-11075: claims a offline agency authorization file from DLP.</remarks>
        public void online_requestOfflineAgent()
        {
            // Only one request form may exist. A second call returns silently and does not bring
            // the existing form forward.
            if (GUICtrl.getInstance().requestOAForm != null) { return; }

            GUICtrl.getInstance().requestOAForm = new RequestOfflineAgentForm();
            RequestOfflineAgentForm form = GUICtrl.getInstance().requestOAForm;
            // Gives the form this controller so its submit can call online_requestOfflineAgent_Do.
            form.setOfflineAgentCtrl(this);              // set Controlller.
            #region datetime init.
            DateTime now = DateTime.Now;
            int lmtQty = 0;
            int lmtUnit = 0;       // 0:day;  1:month; 2:year
            // A null limit means unlimited. That is encoded as lmtQty = -1, and then neither
            // picker gets a MaxDate.
            DateLmt lmt = NetCtrl.getInstance().getOfflineAgentLmt();
            if (lmt != null)
            {
                lmtQty = lmt.Qty;
                lmtUnit = lmt.Unit;
            }
            else    // unlimited
            {
                lmtQty = -1;
            }

            // Midnight today, used as the MinDate for both the start and end pickers.
            form.applyNow = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, 0);

            form.startDate.Value = now;
            form.startDate.MinDate = form.applyNow;
            // The start time defaults to 00:00 of today.
            form.startTime.Value = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, 0);
            if (lmtQty != -1)
            {
                try
                {
                    // Unit 0 adds days, 1 adds months and 2 adds years. Any other unit value
                    // leaves MaxDate unchanged.
                    switch (lmtUnit)
                    {
                        case 0:
                            form.startDate.MaxDate = now.AddDays(lmtQty);
                            break;
                        case 1:
                            form.startDate.MaxDate = now.AddMonths(lmtQty);
                            break;
                        case 2:
                            form.startDate.MaxDate = now.AddYears(lmtQty);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                    // If computing or applying the bound throws, the error is logged and the start
                    // picker falls back to DateTime.MaxValue.
                    form.startDate.MaxDate = DateTime.MaxValue;
                }
            }

            // The default end is three days out, shortened only when the limit is in days and
            // below three. Example: a limit of 2 days gives now+2; a limit of 1 month, or no
            // limit, gives now+3; a limit of 0 days gives today.
            int lmtQty2 = 3;
            if (lmtQty != -1 && lmtQty < 3 && lmtUnit == 0)
            {
                lmtQty2 = lmtQty;
            }
            form.endDate.Value = now.AddDays(lmtQty2);
            // The end time is put at 23:59:59 on the chosen end date, so the whole last day is
            // covered.
            form.endTime.Value = new DateTime(form.endDate.Value.Year, form.endDate.Value.Month, form.endDate.Value.Day, 23, 59, 59, 0);
            // The end date's value is set before its MinDate and MaxDate are applied.
            form.endDate.MinDate = form.applyNow;
            if (lmtQty != -1)
            {
                try
                {
                    switch (lmtUnit)
                    {
                        case 0:
                            // Uses the same unit codes and the same exception fallback as the
                            // start picker, so both pickers share one upper bound.
                            form.endDate.MaxDate = now.AddDays(lmtQty);
                            break;
                        case 1:
                            form.endDate.MaxDate = now.AddMonths(lmtQty);
                            break;
                        case 2:
                            form.endDate.MaxDate = now.AddYears(lmtQty);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                    form.endDate.MaxDate = DateTime.MaxValue;
                }
            }
            #endregion
            // Showing the form is the last step, after all picker bounds are in place.
            GUICtrl.getInstance().dsFormLib.showForm(form, null);
        }

        /// <summary>
        /// 控制器裡實際執行申請。
        /// </summary>
        public void online_requestOfflineAgent_Do()
        {
            // Works on the form registered by online_requestOfflineAgent and reads its group,
            // times and reason directly.
            RequestOfflineAgentForm form = GUICtrl.getInstance().requestOAForm;
            try
            {
                // Start and end are sent as the form's long values, and the reason comes from
                // becauseTA.
                int re = NetCtrl.getInstance().requestOfflineAgent(form.groupID, form.groupName, form.startTimeLong, form.endTimeLong, form.becauseTA.Text);
                if (re == 0)
                {
                    GUICtrl.getInstance().setNotifyIconBalloonTip(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg1"));
                    // After a successful request, both flags are false, so the menu shows get as
                    // the only enabled action.
                    canRequestOfflineAgent = false;
                    canReturnOfflineAgentLicense = false;
                    showOfflineWorkMI();
                    form.Close();
                }
                else
                {
                    // General error codes skip the message here; only specific codes are shown.
                    if (!NetCtrl.getInstance().isGeneralErrorCode(re))
                    {
                        // Code 1 has its own resource message. All other specific codes are
                        // formatted into Msg2 with the code.
                        if (re == 1)
                        {
                            string msg = string.Format(GUICtrl.getInstance().getResString("ErrorMsg_Exception_Msg5"), re);
                            GUICtrl.getInstance().showSystemMsgBox(msg);
                        }
                        else
                        {
                            string msg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg2"), re);
                            GUICtrl.getInstance().showSystemMsgBox(msg);
                        }
                    }
                    // On failure the form is shown again so the entry can be corrected and sent
                    // again.
                    form.Show();
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported with the exception dialog, and the form is shown
                // again.
                string msg = string.Format(GUICtrl.getInstance().getResString("ErrorMsg_Exception_Msg8"));
                GUICtrl.getInstance().dsFormLib.showExceptionMsgBox(msg, ex);
                form.Show();
            }
        }

        /// <summary> 與 DLP 要新的離線代理授權檔，並且存檔到本機；僅用於 線上 模式下。
        /// 2020.06.29: new.  </summary>
        /// <returns></returns>
        protected int online_saveOfflineAgentLicenseFromDLP()
        {
            // Only works while the mode controller is OnlineMC; otherwise it returns -1 without
            // contacting the server.
            if (!(GUICtrl.getInstance().modeCtrl is OnlineMC))
            {
                return -1;
            }
            OnlineMC modeCtrl = (OnlineMC)GUICtrl.getInstance().modeCtrl;
            // Builds the download request from the server address, the web paths, this session's
            // identity, keys and tokens, the watermark settings, the UI mode and several sync and
            // alert settings, with an empty Hashtable as one argument. The result code is passed
            // through.
            int re = new PolicyLicenseFile().saveOfflineAgentLicenseFromDLP
                                (
                                 NetCtrl.getInstance().serverIP, NetCtrl.getInstance().serverPort, ClientStub.HttpProtocolStr,
                                 NetCtrl.getInstance().init_webRoot, NetCtrl.getInstance().init_webPath, NetCtrl.getInstance().init_webUpload,
                                 NetCtrl.getInstance().sessionData.hostID, NetCtrl.getInstance().sessionData.privateKey,
                                 NetCtrl.getInstance().getClientInfo(), NetCtrl.getInstance().sessionData.userTokens,
                                 NetCtrl.getInstance().sessionData.roleTokenList, new Hashtable(),
                                 NetCtrl.getInstance().sessionData.enableScreenWatermark, NetCtrl.getInstance().sessionData.screenWMInfo,
                                 modeCtrl.uiMode.getUIMode(), NetCtrl.getInstance().sessionData.userSetting.CanAuthorizeFiles, NetCtrl.getInstance().sessionData.enableCheckExpireFile,
                                 NetCtrl.getInstance().sessionData.isAutoSyncLicense, NetCtrl.getInstance().sessionData.isAutoSyncConfig,
                                 NetCtrl.getInstance().sessionData.alert_DecryptRules, NetCtrl.getInstance().sessionData.alert_DeleteRules, NetCtrl.getInstance().sessionData.alert_CopyRules
                                );
            // A nonzero code is returned unchanged for the caller's switch; 0 means success.
            if (re != 0) { return re; }
            return 0;
        }

        /// <summary>
        /// 取得 離線代理授權檔。<br/>
        /// [1]: 取得 State <br/>
        /// [2]: 取得至 離線授權檔。<br/>
        /// 2017.07.31: new. </summary>
        public void online_getOfflineAgent()
        {
            // First asks the server for the application state. General error codes end the method
            // with no UI change.
            int re = NetCtrl.getInstance().getOfflineAgentState();
            if (NetCtrl.getInstance().isGeneralErrorCode(re))
            {
                return;
            }

            Form1 form = GUICtrl.getInstance().mainForm;
            // State codes: 2 is deny, 3 is allow, 4 and 9 each reset with their own message, and
            // every other code resets with a shared message.
            switch (re)
            {
                case 2:
                    // Deny.
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg4"));
                    break;
                case 3:
                    // Allow
                    if (GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg5")))
                    {
                        // The download is attempted only after the user confirms the allow prompt.
                        int re2 = online_saveOfflineAgentLicenseFromDLP();
                        switch (re2)
                        {
                            case 0:
                                {
                                    // On a successful download, requesting is disabled and return
                                    // is enabled, so the menu offers return and hides get.
                                    canRequestOfflineAgent = false;
                                    canReturnOfflineAgentLicense = true;
                                    showOfflineWorkMI();
                                    long startTime = 0;
                                    long endTime = 0;
                                    PolicyLicenseFile file = new PolicyLicenseFile();
                                    // Reads the license file with no host arguments, unlike the
                                    // other reads in this controller.
                                    if (file.readFromFile() == 0)
                                    {
                                        startTime = file.startTime;
                                        endTime = file.endTime;
                                    }
                                    // A failed read, or a zero start or end time, ends with Msg7.
                                    // The flags were already updated above.
                                    if (startTime == 0 || endTime == 0)
                                    {
                                        GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg7"));
                                        return;
                                    }
                                    DateTime st = GUtilCtrl.getInstance().convertCToDateTime(startTime);
                                    DateTime et = GUtilCtrl.getInstance().convertCToDateTime(endTime);
                                    // This window check uses the local clock, not
                                    // getCurrentDateTime.
                                    DateTime ct = DateTime.Now;
                                    // Inside the window, the user is asked whether to switch to
                                    // offline now. Outside it, only the window bounds are shown.
                                    if (ct.Ticks >= st.Ticks && ct.Ticks <= et.Ticks)
                                    {
                                        string msg1 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg8"), st.ToString(), et.ToString());
                                        if (GUICtrl.getInstance().showSystemCheckMsgBox(msg1))
                                        {
                                            // Switches to offline mode, passing false to
                                            // menuChangeToOffline.
                                            GUICtrl.getInstance().menuChangeToOffline(false);
                                        }
                                        return;
                                    }
                                    string msg2 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg9"), st.ToString(), et.ToString());
                                    GUICtrl.getInstance().showSystemMsgBox(msg2, MessageBoxIcon.Information);
                                    return;
                                }
                            // Codes 520 to 522 come from the download and show fixed text: the
                            // license count is exceeded, the server failed to generate the file,
                            // or an unexpected error happened during generation.
                            case 520:
                                GUICtrl.getInstance().showSystemMsgBox("錯誤：離線授權已經超過可用授權數，無法下載離線授權檔。");
                                return;
                            case 521:
                                GUICtrl.getInstance().showSystemMsgBox("錯誤：伺服器產生離線授權檔失敗，無法下載離線授權檔。");
                                return;
                            case 522:
                                GUICtrl.getInstance().showSystemMsgBox("錯誤：伺服器產生離線授權檔時，發生非預期錯誤，無法下載離線授權檔。");
                                return;
                        }
                        // General error codes get no message; any remaining code is formatted into
                        // Msg6.
                        if (NetCtrl.getInstance().isGeneralErrorCode(re2))
                        {
                            return;
                        }

                        string msg0 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg6"), re2);
                        GUICtrl.getInstance().showSystemMsgBox(msg0);
                    }
                    break;
                case 4:
                    // States 4 and 9 both restore the request-able menu and differ only in the
                    // message shown.
                    canRequestOfflineAgent = true;
                    canReturnOfflineAgentLicense = false;
                    showOfflineWorkMI();
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg10"));
                    break;
                case 9:
                    canRequestOfflineAgent = true;
                    canReturnOfflineAgentLicense = false;
                    showOfflineWorkMI();
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg11"));
                    break;
                // States 1, 5, 6, 7, 8 and 10 fall through to default. They share the same reset
                // to request-able and message Msg3.
                case 1:
                    //Apply
                case 5:
                    // 離開線上的離線電腦需要在重新連線後，才能更新階段。  plugged-in online，重新 Login 即可。
                case 6:
                    // no request.
                case 7:
                    // request cancel.
                case 8:
                    // 設定限制 數量小於1 且 單位為天。
                case 10:
                    // 離開線上的離線電腦不能重新連線！  this computer is leave
                default:
                    canRequestOfflineAgent = true;
                    canReturnOfflineAgentLicense = false;
                    showOfflineWorkMI();
                    GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg3"));
                    break;
            }
        }

        /// <summary>
        /// 歸還 離線代理授權。</summary>
        /// <remarks>
        /// 2021.07.12 update.</remarks>
        public void online_returnOfflineAgent()
        {
            // Nothing is sent unless the user confirms.
            if (!GUICtrl.getInstance().showSystemCheckMsgBox(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg12")))
            {
                return;
            }
            int re = 0;
            PolicyLicenseFile file = new PolicyLicenseFile();
            // The licenseID from the local file is sent if the file is readable; otherwise an
            // empty string is sent.
            int re2 = file.readFromFile(NetCtrl.getInstance().sessionData.hostID, NetCtrl.getInstance().sessionData.winHostName);
            if (re2 == 0)
            {
                re = NetCtrl.getInstance().returnOfflineAgentLicense(file.licenseID);
            }
            else
            {
                re = NetCtrl.getInstance().returnOfflineAgentLicense("");
            }
            if (re != 0)
            {
                // A failed return leaves the flags and menu unchanged. Only non-general codes are
                // shown, formatted into Msg13.
                if (!NetCtrl.getInstance().isGeneralErrorCode(re))
                {
                    string msg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg13"), re);
                    GUICtrl.getInstance().showSystemMsgBox(msg);
                }
            }
            else
            {
                // After a successful return, requesting is enabled and get and return are
                // disabled. The local license file is not touched here.
                canRequestOfflineAgent = true;
                canReturnOfflineAgentLicense = false;
                showOfflineWorkMI();
                GUICtrl.getInstance().setNotifyIconBalloonTip(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg14"));
            }
        }

        /// <summary> 申請 離線代理 授權作業。(與 g_onlineState GP_CM_OFFLINE_OTHER) </summary>
        /// <remarks>DLP-12191 from 11: 離線其他電腦另外做成插件方式申請.</remarks>
        public void online_requestOfflineOther()
        {
            // Single instance: an open form is brought forward instead of a second one being
            // created.
            if (GUICtrl.getInstance().requestOAForm4 != null)
            {
                GUICtrl.getInstance().requestOAForm4.Activate();
                return;
            }

            GUICtrl.getInstance().requestOAForm4 = new RequestOfflineAgentForm4();
            RequestOfflineAgentForm4 form = GUICtrl.getInstance().requestOAForm4;
            form.setOfflineAgentCtrl(this);              // set Controlller.
            #region datetime init.
            DateTime now = DateTime.Now;
            int lmtQty = 0;
            int lmtUnit = 0;       // 0:day;  1:month; 2:year
            // The date setup matches online_requestOfflineAgent: the same unlimited encoding, unit
            // codes, three-day default end and MaxValue fallback.
            DateLmt lmt = NetCtrl.getInstance().getOfflineAgentLmt();
            if (lmt != null)
            {
                lmtQty = lmt.Qty;
                lmtUnit = lmt.Unit;
            }
            else    // unlimited
            {
                lmtQty = -1;
            }

            form.applyNow = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, 0);

            form.startDate.Value = now;
            form.startDate.MinDate = form.applyNow;
            form.startTime.Value = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, 0);
            if (lmtQty != -1)
            {
                try
                {
                    switch (lmtUnit)
                    {
                        case 0:
                            form.startDate.MaxDate = now.AddDays(lmtQty);
                            break;
                        case 1:
                            form.startDate.MaxDate = now.AddMonths(lmtQty);
                            break;
                        case 2:
                            form.startDate.MaxDate = now.AddYears(lmtQty);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                    form.startDate.MaxDate = DateTime.MaxValue;
                }
            }

            int lmtQty2 = 3;
            if (lmtQty != -1 && lmtQty < 3 && lmtUnit == 0)
            {
                lmtQty2 = lmtQty;
            }
            form.endDate.Value = now.AddDays(lmtQty2);
            form.endTime.Value = new DateTime(form.endDate.Value.Year, form.endDate.Value.Month, form.endDate.Value.Day, 23, 59, 59, 0);
            form.endDate.MinDate = form.applyNow;
            if (lmtQty != -1)
            {
                try
                {
                    switch (lmtUnit)
                    {
                        case 0:
                            form.endDate.MaxDate = now.AddDays(lmtQty);
                            break;
                        case 1:
                            form.endDate.MaxDate = now.AddMonths(lmtQty);
                            break;
                        case 2:
                            form.endDate.MaxDate = now.AddYears(lmtQty);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                    form.endDate.MaxDate = DateTime.MaxValue;
                }
            }
            #endregion

            //2025.09.01: 防呆，避免使用者輸入大量 hostName 與 hostID 資訊; 離線其他電腦是單台電腦操作。
            form.hostNameTF.Text = "";
            // The host name field is cleared before showing, so each request starts with an empty
            // host entry.
            GUICtrl.getInstance().dsFormLib.showForm(form, null);
        }
        /// <summary>
        /// 控制器裡實際執行申請。
        /// </summary>
        public void online_requestOfflineOther_Do()
        {
            // Uses the form registered by online_requestOfflineOther.
            RequestOfflineAgentForm4 form = GUICtrl.getInstance().requestOAForm4;
            try
            {
                // Along with the fields of the own-computer request, this sends the account, host
                // name and host ID typed into the form.
                int re = NetCtrl.getInstance().requestOfflineAgentLicFile(form.groupID, form.groupName, form.startTimeLong, form.endTimeLong, form.becauseTA.Text, form.account, form.hostNameTF.Text, form.hostIDTF.Text);
                if (re == 0)
                {
                    // Success does not change either flag or the menu, because the license is for
                    // another computer; it only notifies the user and closes the form.
                    GUICtrl.getInstance().setNotifyIconBalloonTip(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg1"));
                    form.Close();
                }
                else
                {
                    if (!NetCtrl.getInstance().isGeneralErrorCode(re))
                    {
                        if (re == 1)
                        {
                            // Code 1 maps to Msg20 here, not to the message used by the
                            // own-computer request.
                            GUICtrl.getInstance().showSystemMsgBox(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg20"));
                        }
                        else
                        {
                            string msg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg2"), re);
                            GUICtrl.getInstance().showSystemMsgBox(msg);
                        }
                    }
                    form.Show();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported with Msg2 formatted with -1.
                string msg = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg2"), -1);
                GUICtrl.getInstance().dsFormLib.showExceptionMsgBox(msg, ex);
                form.Show();
            }

        }

        public void online_downloadQuery()
        {
            // If the query form already exists, it is activated and downloadList is left as it is.
            if (GUICtrl.getInstance().queryDownloadForm != null)
            {
                GUICtrl.getInstance().queryDownloadForm.Activate();
                return;
            }
            // A new list is made on each open and bound to the view, so nothing from an earlier
            // session carries over.
            downloadList = new List<DownloadFile>();
            GUICtrl.getInstance().queryDownloadForm = new QueryOfflineDownloadForm();
            QueryOfflineDownloadForm form = GUICtrl.getInstance().queryDownloadForm;
            form.setOfflineAgentCtrl(this);
            form.fileListView.SetObjects(downloadList);
            // Builds the list view once at open time from the list just bound to it.
            form.buildList(true);
            GUICtrl.getInstance().dsFormLib.showForm(form, null);
        }

        public void online_downloadQuery_reloadList()
        {
            QueryOfflineDownloadForm form = GUICtrl.getInstance().queryDownloadForm;
            // A waiting form stays up across the network call and is closed on both exit paths.
            WaitingForm waitForm = GUICtrl.getInstance().showWaitingForm(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg15"));
            // The list is cleared and the view rebuilt first, so a failed query leaves an empty
            // view rather than stale rows.
            downloadList.Clear();
            form.buildList(true);
            OfflineAgentLicFileInfo[] list2 = NetCtrl.getInstance().listReqOfflineAgentLicFiles();
            // A null server result ends the reload with the list still empty.
            if (list2 == null)
            {
                GUICtrl.getInstance().closeWaitingForm(waitForm);
                return;
            }

            // Fills the same bound list instance from the server records, then rebuilds the view.
            DownloadFile.readFromClientStub(list2, downloadList);
            form.buildList(true);
            GUICtrl.getInstance().closeWaitingForm(waitForm);
        }

        public void online_downloadQuery_Download()
        {
            QueryOfflineDownloadForm form = GUICtrl.getInstance().queryDownloadForm;
            // Selected rows are copied into a separate list first, so the loop works on a fixed
            // snapshot of the selection.
            List<DownloadFile> list = new List<DownloadFile>();
            //> 2020.08.06: download files.
            foreach (DownloadFile d in form.fileListView.SelectedObjects)
            {
                list.Add(d);
            }

            WaitingCancelForm waitForm = GUICtrl.getInstance().showWaitingCancelForm(form, "");
            int re1 = 0;
            int re2 = 0;
            int loopIdx2 = 0;
            foreach (DownloadFile downloadFile in list)
            {
                // Cancel is checked before each item; an item already being downloaded finishes.
                if (waitForm.isCancel)
                {
                    break;
                }
                // The pre-increment gives a 1-based position. Example: the second of five items
                // shows 2 of 5 with its hostID.
                string labelMsg2 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg17"),
                  ++loopIdx2, list.Count, downloadFile.hostID);
                waitForm.setMsg(labelMsg2);
                downloadFile.setQueryOfflineDownloadForm(form);
                // Each item counts as a success or a failure; skipped items are not counted.
                bool b = downloadFile.downloadFile(outputFolder);
                if (b) { re1++; }
                else { re2++; }
            }
            form.buildList(true);
            // The cancel state is read before the waiting form is closed.
            bool isCancel = waitForm.isCancel;
            GUICtrl.getInstance().closeWaitingCancelForm(waitForm);
            if (isCancel)
            {
                string labelMsg2 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg18"),
                     re1, re2, list.Count - re1 - re2);
                // The elapsed time is taken from the waiting form's workTime, in whole
                // milliseconds.
                GUICtrl.getInstance().agent_Debug(string.Format("{0} [{1} ms]", labelMsg2, (long)waitForm.workTime.TotalMilliseconds));
                GUICtrl.getInstance().showSystemMsgBox(form, labelMsg2, MessageBoxIcon.Information);
            }
            else
            {
                string labelMsg2 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_OfflineAgentCtrl_Msg19"),
                     re1, re2);
                GUICtrl.getInstance().agent_Debug(string.Format("{0} [{1} ms]", labelMsg2, (long)waitForm.workTime.TotalMilliseconds));
                GUICtrl.getInstance().showSystemMsgBox(form, labelMsg2, MessageBoxIcon.Information);
            }
        }

        public void online_downloadQuery_Clean()
        {
            QueryOfflineDownloadForm form = GUICtrl.getInstance().queryDownloadForm;
            List<DownloadFile> list = new List<DownloadFile>();
            // Takes the same selection snapshot as the download, but calls candelFile on each
            // item, and the messages come from the DecryptCtrl resource keys.
            foreach (DownloadFile d in form.fileListView.SelectedObjects)
            {
                list.Add(d);
            }

            WaitingCancelForm waitForm = GUICtrl.getInstance().showWaitingCancelForm(form, "");
            int re1 = 0;
            int re2 = 0;
            int loopIdx2 = 0;
            foreach (DownloadFile downloadFile in list)
            {
                if (waitForm.isCancel)
                {
                    break;
                }
                string labelMsg2 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg17"),
                    ++loopIdx2, list.Count, downloadFile.hostID);
                waitForm.setMsg(labelMsg2);
                downloadFile.setQueryOfflineDownloadForm(form);
                // Counts true as a success and false as a failure, the same way as the download
                // loop.
                bool b = downloadFile.candelFile();
                if (b) { re1++; }
                else { re2++; }
            }
            form.buildList(true);
            bool isCancel = waitForm.isCancel;
            GUICtrl.getInstance().closeWaitingCancelForm(waitForm);
            if (isCancel)
            {
                // On cancel, the message reports successes, failures and not-yet-processed items,
                // the last computed as list.Count - re1 - re2.
                string labelMsg2 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg18"),
                     re1, re2, list.Count - re1 - re2);
                GUICtrl.getInstance().agent_Debug(string.Format("{0} [{1} ms]", labelMsg2, (long)waitForm.workTime.TotalMilliseconds));
                GUICtrl.getInstance().showSystemMsgBox(form, labelMsg2, MessageBoxIcon.Information);
            }
            else
            {
                string labelMsg2 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg19"),
                     re1, re2);
                GUICtrl.getInstance().agent_Debug(string.Format("{0} [{1} ms]", labelMsg2, (long)waitForm.workTime.TotalMilliseconds));
                GUICtrl.getInstance().showSystemMsgBox(form, labelMsg2, MessageBoxIcon.Information);
            }
        }

        public bool online_downloadQuery_NeedAutoClean()
        {
            // False for a null or empty list; otherwise true as soon as any item reports
            // canAutoCancel.
            if (downloadList == null || downloadList.Count == 0) { return false; }
            foreach (DownloadFile d in downloadList)
            {
                if (d.canAutoCancel()) { return true; }
            }
            return false;
        }

        public void online_downloadQuery_AutoClean()
        {
            QueryOfflineDownloadForm form = GUICtrl.getInstance().queryDownloadForm;
            // Auto-clean walks the whole shared downloadList, not the selection, and calls
            // autoCancelFile on every item.
            List<DownloadFile> list = downloadList;
            WaitingCancelForm waitForm = GUICtrl.getInstance().showWaitingCancelForm(form, "");
            int re1 = 0;
            int re2 = 0;
            int loopIdx2 = 0;
            foreach (DownloadFile downloadFile in list)
            {
                if (waitForm.isCancel)
                {
                    break;
                }
                string labelMsg2 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg17"),
                    ++loopIdx2, list.Count, downloadFile.hostID);
                waitForm.setMsg(labelMsg2);
                downloadFile.setQueryOfflineDownloadForm(form);
                // Each item's own autoCancelFile decides whether anything is done for it; its
                // boolean result goes into the counters.
                bool b = downloadFile.autoCancelFile();
                if (b) { re1++; }
                else { re2++; }
            }
            form.buildList(true);
            bool isCancel = waitForm.isCancel;
            GUICtrl.getInstance().closeWaitingCancelForm(waitForm);
            if (isCancel)
            {
                // Uses the same count and skipped-count reporting as the manual clean.
                string labelMsg2 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg18"),
                     re1, re2, list.Count - re1 - re2);
                GUICtrl.getInstance().agent_Debug(string.Format("{0} [{1} ms]", labelMsg2, (long)waitForm.workTime.TotalMilliseconds));
                GUICtrl.getInstance().showSystemMsgBox(form, labelMsg2, MessageBoxIcon.Information);
            }
            else
            {
                string labelMsg2 = string.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg19"),
                     re1, re2);
                GUICtrl.getInstance().agent_Debug(string.Format("{0} [{1} ms]", labelMsg2, (long)waitForm.workTime.TotalMilliseconds));
                GUICtrl.getInstance().showSystemMsgBox(form, labelMsg2, MessageBoxIcon.Information);
            }

            // After auto-clean the query form is closed, passing false to Close.
            form.Close(false);
        }
    }
}
