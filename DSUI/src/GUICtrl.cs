using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.sysinfo;
using DSLib.com.lanmeno.dslib.form.sysinfo.data;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.broker;
using DSUI.com.lanmeno.dsclient.ui.command;
using DSUI.com.lanmeno.dsclient.ui.deploy;
using DSUI.com.lanmeno.dsclient.ui.form;
using DSUI.com.lanmeno.dsclient.ui.form.decrypt;
using DSUI.com.lanmeno.dsclient.ui.form.exchange;
using DSUI.com.lanmeno.dsclient.ui.form.review;
using DSUI.com.lanmeno.dsclient.ui.form.history;
using DSUI.com.lanmeno.dsclient.ui.language;
using DSUI.com.lanmeno.dsclient.ui.mode;
using DSUI.com.lanmeno.dsclient.ui.mode.exchange;
using DSUI.com.lanmeno.dsclient.ui.mode.loader;
using DSUI.com.lanmeno.dsclient.ui.mode.offline;
using DSUI.com.lanmeno.dsclient.ui.mode.online;
using DSUI.com.lanmeno.dsclient.ui.mode.online.server;
using DSUI.com.lanmeno.dsclient.ui.mode.uimode;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.remote;
using DSUI.com.lanmeno.dsclient.ui.script;
using DSUI.com.lanmeno.dsclient.ui.service;
using DSSettingCtrl = DSUI.com.lanmeno.dsclient.ui.property.DSSettingCtrl;
using UISettingCtrl = DSUI.com.lanmeno.dsclient.ui.property.UISettingCtrl;
using MenuSettingCtrl = DSUI.com.lanmeno.dsclient.ui.property.MenuSettingCtrl;
using RegCtrl = DSUI.com.lanmeno.dsclient.ui.reg.RegCtrl;
using ILanguageForm = DSUI.com.lanmeno.dsclient.ui.form.ILanguageForm;

namespace DSUI.com.lanmeno.dsclient.ui
{
    /// <summary>
    /// The hub of the front end: holds the settings, the controllers and the open windows, serves
    /// the texts, images and tray icons of the selected language, and carries out every item of the
    /// tray menu. One instance per process; initCtrl creates the controllers, guiMain starts them.
    /// </summary>
    public class GUICtrl : ISystemInfoForm_Owner
    {
        private static GUICtrl instance;

        /// <summary>
        /// Held while the session data is synchronised with the server, so that two setting changes
        /// never run at once.
        /// </summary>
        public static readonly object Global_Lock_SettingChange = new object();

        public const string I18nBaseName = "DSUI.com.lanmeno.dsclient.ui.i18n.UI_Lang";

        public ResourceManager i18nMgr;
        public CultureInfo currentCultureInfo;

        // settings
        public DSSettingCtrl dsSettingCtrl;
        public UISettingCtrl uiSettingCtrl;
        public MenuSettingCtrl menuSettingCtrl;
        public DSDebug dsDebug;

        // controllers
        public DSFormLib_Owner dsFormLibOwner;
        public DSFormLib dsFormLib;
        public NetCtrl netCtrl;
        public ModeCtrl modeCtrl;
        public LoaderCtrl loaderCtrl;
        public AgentBroker agentBroker;
        public EventCtrl eventCtrl;
        public LanguageCtrl langCtrl;
        public IconCtrl iconCtrl;
        public SystemInfoCtrl sysInfoCtrl;
        public RemoteServer remoteServer;
        public UICmdMgr uiCmdMgr;
        public ScriptMgr scriptMgr;
        public RegCtrl regCtrl;
        public ServiceCtrl serviceCtrl;
        public DeployCtrl deployCtrl;
        public DSCoreBroker dsCoreBroker;
        public Wjfs_MINOZAInterface minozaInterface;

        // windows
        public Form1 mainForm;
        public SystemConfigForm sysConfigForm;
        public QueryDecryptForm queryDecForm;
        public QueryExchangeForm queryExchangeForm;
        public QueryOfflineDownloadForm queryDownloadForm;
        public QueryJobListForm queryJobListForm;
        public HistoryServerEventForm historySEForm;
        public OfflineInfoForm offlineInfoForm;
        public RequestOfflineAgentForm requestOAForm;
        public RequestOfflineAgentForm2 requestOAForm2;
        public RequestOfflineAgentForm4 requestOAForm4;

        /// <summary>
        /// The command line of DSUI.exe; UI modes read their arguments from it.
        /// </summary>
        public string[] args = new string[0];

        /// <summary>
        /// Set by the decrypt menu items when Ctrl and Shift are held at the click.
        /// </summary>
        public bool isGodMode = false;

        private readonly List<ILanguageForm> langUIList = new List<ILanguageForm>();

        public static GUICtrl getInstance()
        {
            if (instance == null)
            {
                lock (typeof(GUICtrl))
                {
                    if (instance == null)
                    {
                        instance = new GUICtrl();
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// Only the texts and the settings file are read here: the start's file checks show their
        /// messages before initCtrl runs.
        /// </summary>
        private GUICtrl()
        {
            i18nMgr = new ResourceManager(I18nBaseName, Assembly.GetExecutingAssembly());
            currentCultureInfo = CultureInfo.CurrentUICulture;
            dsSettingCtrl = new DSSettingCtrl();
        }

        /// <summary>
        /// Creates every controller. Nothing is started here: guiMain starts what runs in the
        /// background once the main window exists.
        /// </summary>
        public void initCtrl()
        {
            dsDebug = DSDebug.createDSDebug(dsSettingCtrl);
            uiSettingCtrl = new UISettingCtrl(dsSettingCtrl);
            menuSettingCtrl = new MenuSettingCtrl();

            dsFormLibOwner = new DSFormLib_Owner();
            dsFormLib = new DSFormLib(dsFormLibOwner);
            langCtrl = new LanguageCtrl();
            sysInfoCtrl = new SystemInfoCtrl(dsFormLib, this);

            netCtrl = new NetCtrl(dsSettingCtrl, uiSettingCtrl);
            agentBroker = new AgentBroker();
            eventCtrl = new EventCtrl();
            loaderCtrl = new LoaderCtrl();
            iconCtrl = new IconCtrl();
            remoteServer = new RemoteServer();
            uiCmdMgr = new UICmdMgr();
            scriptMgr = new ScriptMgr();
            regCtrl = new RegCtrl();
            serviceCtrl = new ServiceCtrl();
            deployCtrl = new DeployCtrl();
            dsCoreBroker = new DSCoreBroker();
            minozaInterface = new Wjfs_MINOZAInterface();
        }

        public void setMainForm(Form1 form)
        {
            mainForm = form;
            putToLangUIList(form);
            if (langCtrl.selectLang != null && langCtrl.selectLang.menuItem != null)
            {
                langCtrl.selectLang.menuItem.Checked = true;
            }
        }

        /// <summary>
        /// The GUI main thread: starts the remote service that DSAgent and the Explorer extension
        /// call, the tray icon and its animation, sets the menu as it stands before login, then logs
        /// in when the settings ask for it (the login menu item does it otherwise).
        /// </summary>
        public void guiMain()
        {
            try
            {
                remoteServer.start(dsSettingCtrl);
                iconCtrl.initIconCtrl();

                mainForm.Invoke((MethodInvoker)delegate
                {
                    initUI();
                    setNotifyIconMsg(getProductName());
                    mainForm.notifyIcon.Visible = true;
                    mainForm.initIconForm(dsSettingCtrl, uiSettingCtrl);
                });

                // The splash's time is waited out on this thread, so the UI thread draws it; startHide
                // hides it on the thread that owns it (a window hidden from another thread never
                // returns under Mono).
                mainForm.startHide();

                if (dsSettingCtrl.isAutoLogin())
                {
                    loaderCtrl.doStartLogin();
                }
                else
                {
                    setNotifyIconBalloonTip(langCtrl.selectLang != null ? langCtrl.selectLang.getNotifyIconBalloonTip() : getResString("InfoMsg_GUICtrl_Msg8"));
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
        }

        /// <summary>
        /// Ends the front end: the exit message (if any), the exit clean-up of the event controller,
        /// the tray icon, then the process.
        /// </summary>
        public void guiExit(string msg)
        {
            if (msg != null && msg.Length > 0)
            {
                showSystemMsgBox(msg);
            }
            try
            {
                eventCtrl.ui_Exit();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            try
            {
                if (mainForm != null)
                {
                    // On the main form's thread: the watcher of the agent ends the front end from
                    // its own thread, and a tray icon hidden from another thread never returns
                    // under Mono.
                    MethodInvoker hideTray = delegate
                    {
                        mainForm.saveUI_Info(uiSettingCtrl);
                        mainForm.notifyIcon.Visible = false;
                        mainForm.notifyIcon.Dispose();
                    };
                    if (mainForm.InvokeRequired)
                        mainForm.Invoke(hideTray);
                    else
                        hideTray();
                }
                if (iconCtrl.inMsgWorkerThread != null)
                {
                    iconCtrl.inMsgWorkerThread.deleteThread();
                }
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            Logger.getInstance().logMsg("[DSUI] DSUI 結束.");
            Environment.Exit(0);
        }

        //------------------------------------------------------------------------------------
        // texts, images, language
        //------------------------------------------------------------------------------------

        /// <summary>
        /// The text of the selected language; a key the resources lack is returned as it is.
        /// </summary>
        public string getResString(string name)
        {
            string str = null;
            try
            {
                str = i18nMgr.GetString(name, currentCultureInfo);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }
            return str ?? name;
        }

        public Image getResImage(string name)
        {
            try
            {
                return i18nMgr.GetObject(name, currentCultureInfo) as Image;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return null;
            }
        }

        public Icon getResIcon(string name)
        {
            try
            {
                return i18nMgr.GetObject(name, currentCultureInfo) as Icon;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return null;
            }
        }

        public string getProductName()
        {
            return dsSettingCtrl.init_ProductName;
        }

        public void setPictureBoxImage(PictureBox pb, string name)
        {
            Image img = getResImage(name);
            if (img != null)
            {
                pb.Image = img;
            }
        }

        /// <summary>
        /// A picture and the background image that it is drawn on.
        /// </summary>
        public void setPictureBoxImage(PictureBox pb, string name, string bgName)
        {
            setPictureBoxImage(pb, name);
            Image bg = getResImage(bgName);
            if (bg != null)
            {
                pb.BackgroundImage = bg;
            }
        }

        /// <summary>
        /// Applies the language of the UI setting to the calling thread and selects it in the
        /// language menu. A language the client does not have falls back to zh-TW.
        /// </summary>
        public void decisionLanguage()
        {
            string lang = uiSettingCtrl.default_language;
            if (lang == null || !langCtrl.langTable.ContainsKey(lang))
            {
                lang = Lang_zh_TW.GetLanguage();
            }
            CultureInfo ci = new CultureInfo(lang);
            currentCultureInfo = ci;
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;

            Lang_Base selected = langCtrl.initSelectLang(lang);
            if (selected.menuItem != null)
            {
                foreach (Lang_Base l in langCtrl.langTable.Values)
                {
                    if (l.menuItem != null)
                    {
                        l.menuItem.Checked = (l == selected);
                    }
                }
            }
        }

        /// <summary>
        /// Switches the UI to the language: remembers it in the settings (DSSetting.ini
        /// [UISetting] DefaultLanguage), tells the agent, and reloads the texts of every open window
        /// of the front end and of the form library.
        /// </summary>
        public void changeLang(string lang)
        {
            CultureInfo ci = new CultureInfo(lang);
            currentCultureInfo = ci;
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;

            uiSettingCtrl.default_language = lang;
            dsSettingCtrl.init_DefaultLanguage = lang;
            try
            {
                dsSettingCtrl.writeIni();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
            }

            if (modeCtrl != null && agentBroker.isWork && agentBroker.checkDSAgent())
            {
                agentBroker.getRemoteObjAdapter().setUILanguage(lang);
            }

            foreach (ILanguageForm f in langUIList.ToArray())
            {
                try
                {
                    // Each window reloads its texts on its own thread, in the new culture (a form
                    // whose changeLanguage doesn't set it reads the thread's culture).
                    MethodInvoker apply = delegate
                    {
                        Thread.CurrentThread.CurrentCulture = ci;
                        Thread.CurrentThread.CurrentUICulture = ci;
                        f.changeLanguage(ci);
                        // Form1 reloads its tray menu through its component container, which Mono
                        // never fills (a ContextMenuStrip made with a container is not added to it).
                        if (f == mainForm)
                        {
                            dsFormLib.ApplyResouce(mainForm.contextMenuStrip1, new ComponentResourceManager(typeof(Form1)));
                        }
                    };
                    Control c = f as Control;
                    if (c != null && c.InvokeRequired)
                    {
                        c.Invoke(apply);
                    }
                    else
                    {
                        apply();
                    }
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                }
            }
            dsFormLibOwner.fireLanguageChange(ci);
        }

        public void putToLangUIList(ILanguageForm form)
        {
            if (!langUIList.Contains(form))
            {
                langUIList.Add(form);
            }
        }

        public void removeFromLangUIList(ILanguageForm form)
        {
            langUIList.Remove(form);
        }

        public void ApplyResouce(Control control, ComponentResourceManager resources)
        {
            dsFormLib.ApplyResouce(control, resources);
        }

        public void ApplyResouce(IContainer c, ComponentResourceManager resources)
        {
            dsFormLib.ApplyResouce(c, resources);
        }

        public void RTLComponent(Control control)
        {
            dsFormLib.RTLComponent(control);
        }

        public void RTLComponent(ContextMenuStrip ms)
        {
            dsFormLib.RTLComponent(ms);
        }

        //------------------------------------------------------------------------------------
        // tray icon
        //------------------------------------------------------------------------------------

        /// <summary>
        /// The icon of the current mode, the initial icon before login.
        /// </summary>
        public void setNotifyIconIcon()
        {
            setNotifyIconIcon(modeCtrl == null ? "InitIcon" : modeCtrl.getNotifyIconName());
        }

        public void setNotifyIconIcon(string iconName)
        {
            Icon icon = getResIcon(iconName);
            if (icon != null && mainForm != null)
            {
                onTrayThread(delegate { mainForm.notifyIcon.Icon = icon; });
            }
        }

        /// <summary>
        /// The tray icon is changed on the main form's thread, in the order of the calls: the login,
        /// the agent's callbacks and the icon animation change it from their own threads, and
        /// Mono's tray window draws the icon on its thread.
        /// </summary>
        private void onTrayThread(MethodInvoker change)
        {
            if (mainForm.InvokeRequired)
            {
                mainForm.BeginInvoke(change);
            }
            else
            {
                change();
            }
        }

        /// <summary>
        /// The tray icon's tooltip; Windows shows at most 63 characters.
        /// </summary>
        public void setNotifyIconMsg(string msg)
        {
            if (mainForm == null || msg == null)
            {
                return;
            }
            onTrayThread(delegate { mainForm.notifyIcon.Text = msg.Length > 63 ? msg.Substring(0, 63) : msg; });
        }

        public void setNotifyIconBalloonTip(string msg)
        {
            if (mainForm == null || msg == null || msg.Length == 0)
            {
                return;
            }
            onTrayThread(delegate
            {
                try
                {
                    mainForm.notifyIcon.ShowBalloonTip(3000, getProductName(), msg, ToolTipIcon.Info);
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                }
            });
        }

        /// <summary>
        /// The tray menu as it stands with no one logged in: the settings, language, about and exit
        /// items and the login item; every work item is hidden until a mode's login shows it.
        /// </summary>
        public void initUI()
        {
            Form1 f = mainForm;

            f.aboutMI.Visible = true;
            f.aboutMI.Enabled = true;
            f.changeLangMI.Visible = true;
            f.changeLangMI.Enabled = true;
            f.settingMI.Visible = true;
            f.settingMI.Enabled = true;
            f.systemInfoMI.Visible = true;
            f.systemInfoMI.Enabled = true;
            f.systemConfigMI.Visible = true;
            f.systemConfigMI.Enabled = true;
            f.workDirMI.Visible = true;
            f.systemEventMI.Visible = false;
            f.importOfflineMI.Visible = true;
            f.importOfflineMI.Enabled = true;
            f.emailOfflineMI.Visible = false;

            f.loginMI.Visible = true;
            f.loginMI.Enabled = true;
            f.reLoginMI.Visible = false;
            f.logoutMI.Visible = false;
            f.retryConnectMI.Visible = false;
            f.modifyPasswordMI.Visible = false;
            f.exitMI.Visible = true;
            f.exitMI.Enabled = true;

            AuthorizeCtrl.initUI();
            ExchangeCtrl.initUI();
            EncryptCtrl.initUI();
            DecryptCtrl.initUI();
            OfflineAgentCtrl.initUI();
            ReviewCtrl.initUI();
            VaultCtrl.initUI();
            IncludeListCtrl.initUI();
            f.toolStripSeparator1.Visible = true;
            f.toolStripSeparator3.Visible = false;

            setNotifyIconIcon("InitIcon");
        }

        //------------------------------------------------------------------------------------
        // dialogs
        //------------------------------------------------------------------------------------

        public void showSystemMsgBox(string msg)
        {
            dsFormLib.showSystemMsgBox(msg);
        }

        public void showSystemMsgBox(IWin32Window owner, string msg)
        {
            dsFormLib.showSystemMsgBox(owner, msg);
        }

        public void showSystemMsgBox(string msg, MessageBoxIcon icon)
        {
            dsFormLib.showSystemMsgBox(msg, icon);
        }

        public void showSystemMsgBox(IWin32Window owner, string msg, MessageBoxIcon icon)
        {
            dsFormLib.showSystemMsgBox(owner, msg, icon);
        }

        public bool showSystemMsgBox2(IWin32Window owner, string msg, MessageBoxIcon icon)
        {
            return dsFormLib.showSystemMsgBox2(owner, msg, icon);
        }

        public bool showSystemCheckMsgBox(string msg)
        {
            return dsFormLib.showSystemCheckMsgBox(msg);
        }

        public bool showSystemCheckMsgBox(IWin32Window owner, string msg)
        {
            return dsFormLib.showSystemCheckMsgBox(owner, msg);
        }

        public WaitingForm showWaitingForm(string msg)
        {
            return dsFormLib.showWaitingForm(msg);
        }

        public WaitingForm showWaitingForm(string titleTag, string msg)
        {
            return dsFormLib.showWaitingForm(titleTag, msg);
        }

        public WaitingForm showWaitingForm(IWin32Window owner, string msg)
        {
            return dsFormLib.showWaitingForm(owner, msg);
        }

        public void closeWaitingForm(WaitingForm wf)
        {
            dsFormLib.closeWaitingForm(wf);
        }

        public WaitingCancelForm showWaitingCancelForm(string msg)
        {
            return dsFormLib.showWaitingCancelForm(msg);
        }

        public WaitingCancelForm showWaitingCancelForm(IWin32Window owner, string msg)
        {
            return dsFormLib.showWaitingCancelForm(owner, msg);
        }

        public void closeWaitingCancelForm(WaitingCancelForm wf)
        {
            dsFormLib.closeWaitingCancelForm(wf);
        }

        /// <summary>
        /// Opens a page of the management server; the server's own browser window is not part of
        /// the client, so the desktop's browser shows it.
        /// </summary>
        public void browseURLByDLPBrowse(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                dsFormLib.showExceptionMsgBox(e);
            }
        }

        //------------------------------------------------------------------------------------
        // agent console, threads, brokers
        //------------------------------------------------------------------------------------

        /// <summary>
        /// A line on DSAgent's debug console (format and arguments as string.Format).
        /// </summary>
        public void agent_Debug(string msg, params object[] args)
        {
            string line = (args == null || args.Length == 0) ? msg : string.Format(msg, args);
            agentBroker.getRemoteObjAdapter().debugMsg(line);
        }

        public void agent_WriteException(Exception ex)
        {
            agentBroker.getRemoteObjAdapter().writeException(ex);
        }

        /// <summary>
        /// A worker thread in the selected language.
        /// </summary>
        public Thread newThread(ThreadStart ts)
        {
            return new Thread(ts) { CurrentCulture = currentCultureInfo, CurrentUICulture = currentCultureInfo };
        }

        public Thread newThread(ParameterizedThreadStart ts)
        {
            return new Thread(ts) { CurrentCulture = currentCultureInfo, CurrentUICulture = currentCultureInfo };
        }

        public DSCoreBroker getDSCoreBroker()
        {
            return dsCoreBroker;
        }

        public MINOZAInterface getMINOZAInterface()
        {
            return minozaInterface;
        }

        public void SetGodMode(bool godMode)
        {
            isGodMode = godMode;
        }

        /// <summary>
        /// The login needs a management server in the settings: with none, the system config form
        /// asks for one. 0 when one is set.
        /// </summary>
        public int checkBelroVioUISetting()
        {
            if (dsSettingCtrl.servers.Count > 0 && ((ServerIP)dsSettingCtrl.servers[0]).ip.Length > 0)
            {
                return 0;
            }
            return menuModifySystemConfig();
        }

        //------------------------------------------------------------------------------------
        // system info
        //------------------------------------------------------------------------------------

        /// <summary>
        /// The rows of the system information form: the client (product, version, UI mode and the
        /// management server of the settings), then the rows of the logged-in mode.
        /// </summary>
        public List<InfoData> loadSysInfo()
        {
            List<InfoData> list = new List<InfoData>();
            string type0 = sysInfoCtrl.getTypeStr(0, getProductName());
            list.Add(new InfoData(type0, sysInfoCtrl.getNameStr(1, getResString("SysInfo_GUICtrl_Msg1")), dsSettingCtrl.init_AgentVersion));

            UIMode uiMode = modeCtrl != null ? modeCtrl.uiMode : UIMode.factoryUIMode(dsSettingCtrl.getUIMode());
            list.Add(new InfoData(type0, sysInfoCtrl.getNameStr(2, getResString("SysInfo_GUICtrl_Msg2")),
                uiMode == null ? "" + dsSettingCtrl.getUIMode() : uiMode.getUIModeName() + " (" + uiMode.getUIMode() + ")"));

            ServerIP master = dsSettingCtrl.getMasterDLPServer();
            list.Add(new InfoData(type0, sysInfoCtrl.getNameStr(3, getResString("SysInfo_GUICtrl_Msg3")),
                master == null ? "" : dsSettingCtrl.init_Protocol + "://" + master.ip + ":" + master.port));

            list.Add(new InfoData(type0, sysInfoCtrl.getNameStr(4, getResString("SysInfo_GUICtrl_Msg4")),
                modeCtrl == null ? getResString("SysInfo_GUICtrl_Msg5") : modeCtrl.getModelLabel()));

            if (modeCtrl != null)
            {
                modeCtrl.loadModeInfo(list);
            }
            return list;
        }

        //------------------------------------------------------------------------------------
        // menu actions
        //------------------------------------------------------------------------------------

        public void menuAbout()
        {
            sysInfoCtrl.ui_Do();
        }

        public void menuSystemInfo()
        {
            sysInfoCtrl.ui_Do();
        }

        /// <summary>
        /// The system config dialog, modal. 0 when a new server address was saved.
        /// </summary>
        public int menuModifySystemConfig()
        {
            return dsSettingCtrl.modifyProperty();
        }

        /// <summary>
        /// The system config window from the menu; its OK button saves.
        /// </summary>
        public void menuModifySystemConfig2()
        {
            dsSettingCtrl.modifyProperty_2();
        }

        public void menuLogin()
        {
            loaderCtrl.doStartLogin();
        }

        public int menuLogout(bool isConfirm)
        {
            return menuLogout(isConfirm, false);
        }

        /// <summary>
        /// Logs the current mode out; 0 when it did, 1 when the user or the mode stopped it.
        /// </summary>
        public int menuLogout(bool isConfirm, bool isEnforcement)
        {
            if (modeCtrl == null)
            {
                return 0;
            }
            if (isConfirm && !showSystemCheckMsgBox(getResString("InfoMsg_GUICtrl_Msg2")))
            {
                return 1;
            }
            int ret = modeCtrl.doLogoutProcess(isEnforcement);
            if (ret == 0)
            {
                modeCtrl = null;
            }
            return ret;
        }

        /// <summary>
        /// Logs out and logs in again with the same settings.
        /// </summary>
        public void menuRelogin(bool isConfirm, bool isEnforcement)
        {
            if (modeCtrl != null)
            {
                if (isConfirm && !showSystemCheckMsgBox(getResString("InfoMsg_GUICtrl_Msg4")))
                {
                    return;
                }
                if (modeCtrl.doLogoutProcess(isEnforcement) != 0)
                {
                    return;
                }
                modeCtrl = null;
            }
            loaderCtrl.doStartLogin();
        }

        public void menuExit(bool isConfirm)
        {
            menuExit(isConfirm, false);
        }

        /// <summary>
        /// Logs out (when logged in) and ends the front end; a logout that the user or the mode
        /// stops keeps it running.
        /// </summary>
        public void menuExit(bool isConfirm, bool isEnforcement)
        {
            if (isConfirm && !showSystemCheckMsgBox(String.Format(getResString("InfoMsg_GUICtrl_Msg3"), getProductName())))
            {
                return;
            }
            if (modeCtrl != null && modeCtrl.loginState == ModeCtrl.LoginState_Login)
            {
                if (modeCtrl.doLogoutProcess(isEnforcement) != 0)
                {
                    return;
                }
                modeCtrl = null;
            }
            guiExit("");
        }

        public void menuRetryConnect()
        {
            if (modeCtrl is OnlineMC)
            {
                (modeCtrl as OnlineMC).network_retryConnect();
            }
        }

        public void menuChangeToOnline(bool isConfirm)
        {
            if (isConfirm && !showSystemCheckMsgBox(getResString("InfoMsg_GUICtrl_Msg5")))
            {
                return;
            }
            if (modeCtrl != null && modeCtrl.doLogoutProcess(false) != 0)
            {
                return;
            }
            loaderCtrl.changeToOnline();
        }

        public void menuChangeToOffline(bool isConfirm)
        {
            if (isConfirm && !showSystemCheckMsgBox(getResString("InfoMsg_GUICtrl_Msg6")))
            {
                return;
            }
            if (modeCtrl != null && modeCtrl.doLogoutProcess(false) != 0)
            {
                return;
            }
            loaderCtrl.changeToOffline();
        }

        public void menuModifyPassword()
        {
            if (modeCtrl is OnlineAccountMC)
            {
                (modeCtrl as OnlineAccountMC).modifyPassword();
            }
        }

        public void menuRequestOfflineAgent()
        {
            if (modeCtrl is OnlineMC)
            {
                (modeCtrl as OnlineMC).requestOfflineAgent();
            }
        }

        public void menuGetOfflineAgent()
        {
            if (modeCtrl is OnlineMC)
            {
                (modeCtrl as OnlineMC).getOfflineAgent();
            }
        }

        public void menuReturnOfflineAgent()
        {
            if (modeCtrl is OnlineMC)
            {
                (modeCtrl as OnlineMC).returnOfflineAgent();
            }
        }

        public void menuOfflineOtherMI()
        {
            if (modeCtrl is OnlineMC)
            {
                (modeCtrl as OnlineMC).requestOfflineOther();
            }
        }

        public void menuOfflineDownloadMI()
        {
            if (modeCtrl is OnlineMC)
            {
                (modeCtrl as OnlineMC).requestOfflineDownload();
            }
        }

        public void menuShowOfflineInfo()
        {
            if (modeCtrl is OfflineMC)
            {
                (modeCtrl as OfflineMC).showOfflineInfoForm();
            }
        }

        /// <summary>
        /// Imports an offline licence file; with no mode logged in, the import is done for the next
        /// login.
        /// </summary>
        public void menuImportOffline()
        {
            ModeCtrl mc = modeCtrl ?? new ModeCtrl();
            mc.importOfflineLicenseFile(true);
        }

        /// <summary>
        /// An offline licence request for this host by mail, for when the server can't be reached:
        /// the reason is asked, the request covers the next three days.
        /// </summary>
        public void menuEmailOffline()
        {
            string reason = dsFormLib.showConfirmTextBox(getResString("InfoMsg_GUICtrl_Msg7"));
            if (reason == null)
            {
                return;
            }
            DSUI.com.lanmeno.dsclient.ui.mode.data.OfflineOtherContent content = new DSUI.com.lanmeno.dsclient.ui.mode.data.OfflineOtherContent();
            content.hostName = netCtrl.sessionData.winHostName;
            content.hostGUID = netCtrl.sessionData.hostID;
            content.macAddress = netCtrl.sessionData.clientMAC;
            content.reason = reason;
            content.startDate = DateTime.Now;
            content.endDate = DateTime.Now.AddDays(3);
            new EmailApplyOfflineLicenseThread(content).send();
        }

        public void menuDecryptDo()
        {
            if (modeCtrl != null)
            {
                modeCtrl.decryptCtrl.online_decryptDo();
            }
        }

        public void menuDecryptRequest()
        {
            if (modeCtrl != null)
            {
                modeCtrl.decryptCtrl.online_decryptRequest();
            }
        }

        public void menuDecryptQuery()
        {
            if (modeCtrl != null)
            {
                modeCtrl.decryptCtrl.online_decryptQuery();
            }
        }

        public void menuEncryptDo()
        {
            if (modeCtrl != null)
            {
                modeCtrl.encryptCtrl.online_encryptDo();
            }
        }

        public void menuAuthorizeDo()
        {
            if (modeCtrl != null)
            {
                modeCtrl.authorizeCtrl.online_authorizeDo();
            }
        }

        public void menuExchangeDo()
        {
            if (modeCtrl is OnlineMC)
            {
                (modeCtrl as OnlineMC).exchangeDo();
            }
            else if (modeCtrl is OfflineMC)
            {
                (modeCtrl as OfflineMC).exchangeCtrl.online_exchangeDo();
            }
        }

        public void menuExchangeRequest()
        {
            if (modeCtrl is OnlineMC)
            {
                (modeCtrl as OnlineMC).exchageRequest();
            }
        }

        public void menuExchangeQuery()
        {
            if (modeCtrl is OnlineMC)
            {
                (modeCtrl as OnlineMC).exchangeQuery();
            }
        }

        public void menuBuildClientID()
        {
            if (modeCtrl is ExchangeMC)
            {
                (modeCtrl as ExchangeMC).buildClientID();
            }
        }

        public void menuSetWorkDir()
        {
            if (modeCtrl is OnlineMC)
            {
                (modeCtrl as OnlineMC).includeList_Do();
            }
            else if (modeCtrl is OfflineMC)
            {
                (modeCtrl as OfflineMC).includeList_Do();
            }
        }

        public void menuHistoryServerEvent()
        {
            if (modeCtrl is IDSEventReceiver)
            {
                (modeCtrl as IDSEventReceiver).getServerEventCtrl().showHistorySEForm();
            }
        }

        public void menuJobList()
        {
            if (modeCtrl != null)
            {
                modeCtrl.reviewCtrl.online_jobListQuery();
            }
        }

        public void menuOutofVaultDo()
        {
            if (modeCtrl != null)
            {
                modeCtrl.vaultCtrl.online_outofVaultEncrypt();
            }
        }

        public void menuOutofVaultDecrypt()
        {
            if (modeCtrl != null)
            {
                modeCtrl.vaultCtrl.online_outofVaultDecrypt();
            }
        }
    }
}
