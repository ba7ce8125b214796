/*
 * Builds and drives the agent's user interface services: localized strings and images from
 * embedded resources, token and security-level names from XML lists, a taskbar popup notifier, and
 * modal message boxes. AgentMgr holds the single instance. The constructor first creates the
 * resource manager, then the notifier, which needs its images, and then the form library that the
 * XML lists depend on. Each showTaskbarMsg call stores the last title and text in fields, and
 * clicking the popup's title or content reopens them in a modal message box.
 */
using System;
using System.Text;
using DSLib.com.lanmeno.dslib.config;
using System.Resources;
using System.Reflection;
using System.Globalization;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.property.config;
using System.IO;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.form
{
    /// <summary>
    /// Carries a title and content for the notifier's showMsg overload. The getters and the three
    /// click hooks are virtual, so a subclass can supply the text or react to clicks; the base
    /// hooks do nothing.
    /// </summary>
    public class TaskbarNotifierMsg
    {
        public String title;
        public String content;

        public TaskbarNotifierMsg(String title, String content)
        {
            this.title=title;
            this.content=content;
        }

        public virtual String getTitle()
        {
            return title;
        }

        public virtual String getContent()
        {
            return content;
        }

        public virtual void msgCloseClick(Object obj, EventArgs ea)
        {
        }

        public virtual void msgTitleClick(Object obj, EventArgs ea)
        {
        }

        public virtual void msgContentClick(Object obj, EventArgs ea)
        {
        }
    }

    public class GUICtrl
    {
        public TokenXML tokenXML;
        public SecureLevelXML securityLevelXML;

        public Form1 mainForm;
        public ResourceManager i18nMgr;
        public ZenraraTaskbarNotifier zenraraTaskbarNotifier;

        public DSFormLib dsFormLib;

        /// <summary>
        /// Does not create an instance: it returns whatever AgentMgr holds in guiCtrl, which is
        /// null until AgentMgr has assigned it.
        /// </summary>
        public static GUICtrl getInstance()
        {
            return AgentMgr.getInstance().guiCtrl;
        }

        public GUICtrl()
        {
            // Must come before newTaskbarNotifier, which loads its bitmaps through getResImage and
            // therefore through this manager.
            i18nMgr = new ResourceManager("DSAgent.com.lanmeno.dsclient.agent.i18n.Agent_Lang", Assembly.GetExecutingAssembly());

            newTaskbarNotifier();

            // dsFormLib has to exist before the two XML objects, because both take it in their
            // constructors.
            dsFormLib = new DSFormLib(new DSFormLib_Owner());

            // Each list loads in its own try block, so a failure in the token list does not stop
            // the security-level list. If a constructor throws, the field stays null; if only
            // loadXML throws, the object is kept.
            try
            {
                tokenXML = new TokenXML(dsFormLib);
                tokenXML.loadXML();
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }

            try
            {
                securityLevelXML = new SecureLevelXML(dsFormLib);
                securityLevelXML.loadXML();
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        public String getProductName()
        {
            return AgentMgr.getInstance().dsSettingCtrl.init_ProductName;
        }

        /// <summary>
        /// Token ID 0 always gets a fixed literal label without consulting the XML. Other IDs are
        /// looked up, and the result is an empty string when tokenXML was never created.
        /// </summary>
        public String getTokenName(int tokenID)
        {
            if (tokenID == 0)
                return "預設金鑰";

            if (tokenXML != null)
                return tokenXML.getTokenName(tokenID);
            else
                return "";
        }

        public String getSecurityLevelName(int sl)
        {
            if (securityLevelXML != null)
                return securityLevelXML.getSecureLevelName(sl);
            else
                return "";
        }

        /// <summary>
        /// Sets CurrentCulture and CurrentUICulture to the configured language before the lookup.
        /// GetString without a culture uses CurrentUICulture, so a setting of "en-US" picks that
        /// satellite if present and otherwise the neutral resources. The thread keeps this culture
        /// after the method returns.
        /// </summary>
        public String getResString(String name)
        {
            String lang = DSShared.com.lanmeno.dsclient.property.UISettingCtrl.GetDefaultLanguage(AgentMgr.getInstance().dsSettingCtrl);
            CultureInfo ci = new CultureInfo(lang);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(lang);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);

            return i18nMgr.GetString(name);
        }

        /// <summary>
        /// No culture is set here, so the lookup uses the thread's current UI culture, usually
        /// whatever the last getResString or showSystemMsgBox call applied.
        /// </summary>
        public Image getResImage(String name)
        {
            return (Image)i18nMgr.GetObject(name);
        }

        /// <summary>
        /// Returns without building anything when taskbar messages are disabled, which leaves the
        /// field null. A Taskbar_BG.bmp in the res folder takes precedence over the embedded image;
        /// if the file exists but fails to load, the embedded one is used instead. The same magenta
        /// color goes with every bitmap.
        /// </summary>
        protected void newTaskbarNotifier()
        {
            if (ConfigListCtrl.getInstance().isEnableTaskbarMsg() == false)
                return;

            try
            {
                zenraraTaskbarNotifier = new ZenraraTaskbarNotifier();
                String fullPath = Global.getWorkingConfigDirFile(@"res\Taskbar_BG.bmp");
                if (File.Exists(fullPath))
                {
                    try
                    {
                        Image image1 = Image.FromFile(fullPath);
                        zenraraTaskbarNotifier.SetBackgroundBitmap(image1, Color.FromArgb(255, 0, 255));
                    }
                    catch (Exception ex)
                    {
                        Logger.getInstance().logException(ex);
                        zenraraTaskbarNotifier.SetBackgroundBitmap(getResImage("Taskbar_BG"), Color.FromArgb(255, 0, 255));
                    }
                }
                else
                {
                    zenraraTaskbarNotifier.SetBackgroundBitmap(getResImage("Taskbar_BG"), Color.FromArgb(255, 0, 255));
                }

                // Layout in pixels: the close bitmap is placed at (227, 8), the title covers x
                // 75–225 and y 15–40, and the content covers x 18–231 and y 44–117.
                zenraraTaskbarNotifier.SetCloseBitmap(getResImage("Taskbar_Close"), Color.FromArgb(255, 0, 255), new System.Drawing.Point(227, 8));
                zenraraTaskbarNotifier.TitleRectangle = new Rectangle(75, 15, 150, 25);
                zenraraTaskbarNotifier.ContentRectangle = new Rectangle(18, 44, 213, 73);

                // Registers this class's private handlers as the notifier's default click handlers
                // before start().
                zenraraTaskbarNotifier.setDefaultClickHandler(new ZenraraTaskbarNotifier.SelfCloseClick(CloseClick), new ZenraraTaskbarNotifier.SelfTitleClick(TitleClick), new ZenraraTaskbarNotifier.SelfContentClick(ContentClick));
                zenraraTaskbarNotifier.start();
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        /// <summary>
        /// The enabled flag is checked on every call, so switching it off suppresses messages even
        /// when a notifier already exists. A missing notifier is built on demand. Only the latest
        /// title and text are kept for the click handlers. Any exception, including one raised when
        /// the notifier could not be built, is logged and not thrown.
        /// </summary>
        public void showTaskbarMsg(String title, String msg)
        {
            if (ConfigListCtrl.getInstance().isEnableTaskbarMsg() == false)
                return;

            try
            {
                if (zenraraTaskbarNotifier == null)
                    newTaskbarNotifier();
                zenraraTaskbarNotifier.CloseClickable = true;
                zenraraTaskbarNotifier.TitleClickable = true;
                zenraraTaskbarNotifier.ContentClickable = true;
                zenraraTaskbarNotifier.EnableSelectionRectangle = false;
                taskbarMsg_title = title;
                taskbarMsg_msg = msg;
                // Timing values are passed through as 500, 3000 and 500; their units and meaning
                // belong to ZenraraTaskbarNotifier.
                zenraraTaskbarNotifier.showMsg(title, msg, 500, 3000, 500);
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        /// <summary>
        /// Works like the string overload, but takes the text from the virtual getters, so a
        /// subclass's overrides decide what the click handlers show later.
        /// </summary>
        public void showTaskbarMsg(TaskbarNotifierMsg msg)
        {
            if (ConfigListCtrl.getInstance().isEnableTaskbarMsg() == false)
                return;

            try
            {
                if (zenraraTaskbarNotifier == null)
                    newTaskbarNotifier();
                zenraraTaskbarNotifier.CloseClickable = true;
                zenraraTaskbarNotifier.TitleClickable = true;
                zenraraTaskbarNotifier.ContentClickable = true;
                zenraraTaskbarNotifier.EnableSelectionRectangle = false;
                taskbarMsg_title = msg.getTitle();
                taskbarMsg_msg = msg.getContent();
                zenraraTaskbarNotifier.showMsg(msg, 500, 3000, 500);
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        public void hideTaskMsg()
        {
            if (zenraraTaskbarNotifier == null)
                return;

            try
            {
                // Called by DSUI through the remote service, on a remoting thread: the window is
                // hidden on the thread that owns it.
                zenraraTaskbarNotifier.Invoke((MethodInvoker)zenraraTaskbarNotifier.Hide);
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        /// <summary>
        /// Clicking close only dismisses the popup; no message box follows.
        /// </summary>
        private void CloseClick(Object obj, EventArgs ea)
        {
        }

        /// <summary>
        /// Hides the popup and then opens a blocking message box with the stored title and text;
        /// ContentClick below does the same.
        /// </summary>
        private void TitleClick(Object obj, EventArgs ea)
        {
            zenraraTaskbarNotifier.Hide();
            showSystemMsgBox(taskbarMsg_title, taskbarMsg_msg);
        }

        private void ContentClick(Object obj, EventArgs ea)
        {
            zenraraTaskbarNotifier.Hide();
            showSystemMsgBox(taskbarMsg_title, taskbarMsg_msg);
        }

        private String taskbarMsg_title;
        private String taskbarMsg_msg;

        /// <summary>
        /// Both overloads without an icon pass MessageBoxIcon.Hand.
        /// </summary>
        public void showSystemMsgBox(String title, String msg)
        {
            showSystemMsgBox(title, msg, MessageBoxIcon.Hand);
        }
        /// <summary>
        /// Applies the configured language to the thread before creating InfoMsgForm, so the form
        /// is built under that culture. ShowDialog blocks until the user closes the form, which is
        /// then disposed.
        /// </summary>
        public void showSystemMsgBox(String title, String msg, MessageBoxIcon icon)
        {
            String lang = DSShared.com.lanmeno.dsclient.property.UISettingCtrl.GetDefaultLanguage(AgentMgr.getInstance().dsSettingCtrl);
            CultureInfo ci = new CultureInfo(lang);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(lang);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
            InfoMsgForm frm = new InfoMsgForm(dsFormLib);
            frm.setMsg(title, msg);
            frm.ShowDialog();
            frm.Dispose();
        }

        public void showSystemMsgBox(IWin32Window owner, String title, String msg)
        {
            showSystemMsgBox(owner, title, msg, MessageBoxIcon.Hand);
        }
        /// <summary>
        /// Same as the overload above, but ShowDialog(owner) makes the dialog modal to the given
        /// window.
        /// </summary>
        public void showSystemMsgBox(IWin32Window owner, String title, String msg, MessageBoxIcon icon)
        {
            String lang = DSShared.com.lanmeno.dsclient.property.UISettingCtrl.GetDefaultLanguage(AgentMgr.getInstance().dsSettingCtrl);
            CultureInfo ci = new CultureInfo(lang);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(lang);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
            InfoMsgForm frm = new InfoMsgForm(dsFormLib);
            frm.setMsg(title, msg);
            frm.ShowDialog(owner);
            frm.Dispose();
        }
    }
}
