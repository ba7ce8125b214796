/*
 * Central singleton that builds and holds the tool's controllers: ini options, DS and UI settings,
 * the DSFormLib bridge, jobs and the main form. Main loads jobs through it and, when there is no
 * window, ends the process through event_gui_exit.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using System.Drawing;

using DSBatchTool.com.lanmeno.dsclient.dsbatch.job;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.util;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.ui;

using DSLib.com.lanmeno.dslib;

using DSShared.com.lanmeno.dsclient.property;

using DSShared.com.lanmeno.dsclient.util;

using DSLib.com.lanmeno.dslib.form.ctrl;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch
{
    public class GUICtrl
    {
        public static GUICtrl thisInstance;

        public JobScanForm mainForm;

        public BatchIniCtrl iniCtrl;
        public DataModel dataModel;

        public JobCtrl jobCtrl;

        public ResourceManager i18nMgr;

        public DSFormLib dsFormLib;
        public DSSettingCtrl dsSettingCtrl;
        public UISettingCtrl uiSettingCtrl;

        /// <summary>
        /// Created lazily on the first call. thisInstance is assigned only after the constructor
        /// returns, so code run from the constructor must not call getInstance, or it would build a
        /// second instance.
        /// </summary>
        public static GUICtrl getInstance()
        {
            if (thisInstance == null)
                thisInstance = new GUICtrl();
            return thisInstance;
        }

        //===== 初始化和釋放相關:

        public GUICtrl()
        {
            i18nMgr = new ResourceManager("DSBatchTool.com.lanmeno.dsclient.dsbatch.res.DSBatchTool", Assembly.GetExecutingAssembly());

            // Order matters: UISettingCtrl is built on dsSettingCtrl, and DSLibOwner later reads
            // uiSettingCtrl, so both exist before dsFormLib.
            dsSettingCtrl = new DSSettingCtrl(Global.CurrentDirectory);
            uiSettingCtrl = new UISettingCtrl(dsSettingCtrl);

            dsFormLib = new DSFormLib(new DSLibOwner(this));

            iniCtrl = new BatchIniCtrl();

            dataModel = new DataModel();

            jobCtrl = new JobCtrl();
        }
        //--資源檔相關:
        public String getResString(String name)
        {
            // ResourceManager returns null for a missing key. getResImage and getResBitmap cast
            // the stored object and throw if it is another type.
            return i18nMgr.GetString(name);
        }
        public Image getResImage(String name)
        {
            return (Image)(i18nMgr.GetObject(name));
        }
        public Bitmap getResBitmap(String name)
        {
            return (Bitmap)(i18nMgr.GetObject(name));
        }
        public Icon getResBitmapToIcon(String name)
        {
            return Icon.FromHandle(getResBitmap(name).GetHicon());
        }






        public void initCtrl()
        {
        }

        public void event_load_jobs(String filename)
        {
            jobCtrl.loadJobs(filename);
        }

        public void event_gui_exit()
        {
            // Ends the process with code 0 at once, regardless of other threads or open forms.
            Environment.Exit(0);
        }
    }
}
