/*
 * Acts as the application's single coordinator: one static instance builds the data model, form
 * library, download controller and localized resource manager. Other classes reach shared state
 * through getInstance, and the event_ methods pass data model and connection events on to the main
 * form. mainForm exists only after createMainForm, so Debug and the event forwarders must not run
 * before that. It also supplies localized strings and images, scaling images by the current DPI
 * factor.
 */
using DSBackupUtil.com.lanmeno.deploy.backup.form;
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.util;
using DSShared.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.util;
using Global = DSShared.com.lanmeno.dsclient.util.Global;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace DSBackupUtil.com.lanmeno.deploy.backup
{
    public class GUICtrl
    {
        /// <summary>
        /// The static initializer builds the instance on first use of the class, so the constructor
        /// has already run when Main calls initGUICtrl.
        /// </summary>
        private static GUICtrl thisInstance = new GUICtrl();
        public ResourceManager i18nMgr;

        public DSFormLib dsFormLib;

        public DataModel dataModel;

        public DownloadCtrl downloadCtrl;

        /// <returns>Desktop Form</returns>
        public Form1 mainForm;

        public static GUICtrl getInstance() { return thisInstance; }

        [DllImport("gdi32.dll", CharSet = CharSet.None, ExactSpelling = false)]
        static extern int GetDeviceCaps
            (IntPtr hdc,// handle to DC 
            int nIndex// index of value to query 
            );

        /// <summary>
        /// GraphicHDC의 device 해상도 상수
        /// </summary>
        public enum DeviceCap
        {
            /// <summary>
            /// Vertical height of the screen in pixels
            /// VertRes = 10
            /// </summary>
            VERTRES = 10,
            /// <summary>
            /// Vertical height of entire desktop in pixels
            /// DesktopVertRes = 117
            /// </summary>
            DESKTOPVERTRES = 117,
        }

        public static void Debug(string format, params object[] args)
        {
            string msg = string.Format(format, args);
            getInstance().mainForm.outputUI.AppendText(msg + Environment.NewLine);
        }

        public GUICtrl()
        {
            // The base name has to match the embedded resources' namespace path, or lookups fail
            // when a string or object is requested.
            i18nMgr = new ResourceManager("DSBackupUtil.com.lanmeno.deploy.backup.res.DSBackupUtil", Assembly.GetExecutingAssembly());
            dataModel = new DataModel();
            dsFormLib = new DSFormLib(new DSLibOwner());
            downloadCtrl = new DownloadCtrl();
        }

        /// <summary>
        /// A value of -1 means "not yet computed"; the ratio is worked out once and then cached.
        /// </summary>
        private float systemDpi = -1;
        private float getSystemDpi()
        {
            if (systemDpi < 0)
            {
                IntPtr hDC = Graphics.FromHwnd(IntPtr.Zero).GetHdc();

                int LogicalScreenHeight = GetDeviceCaps(hDC, (int)DeviceCap.VERTRES);
                int PhysicalScreenHeight = GetDeviceCaps(hDC, (int)DeviceCap.DESKTOPVERTRES);

                // The factor is the physical desktop height divided by the logical screen height,
                // e.g. 1440 / 960 gives 1.5.
                systemDpi = (float)PhysicalScreenHeight / (float)LogicalScreenHeight;
            }
            return systemDpi;
        }

        public float getDpi()
        {
            // Once the form exists, its own DPI value replaces the system-derived one.
            if (mainForm != null)
            {
                return mainForm.formDpi;
            }
            return getSystemDpi();
        }

        public String getResFile(String filename)
        {
            return Global.getWorkingConfigDirFile("\\res\\"+filename);
        }

        public string getResString(string name)
        {
            return i18nMgr.GetString(name);
            
        }

        public Image getResImage(string name)
        {
            // Images from this method are scaled by getDpi, while getResBitmap returns the
            // resource unscaled.
            return HighDpiHelper.ScaleImage((Image)i18nMgr.GetObject(name), getDpi());
        }

        public Bitmap getResBitmap(string name)
        {
            return (Bitmap)i18nMgr.GetObject(name);
        }

        public Icon getResBitmapToIcon(string name)
        {
            return Icon.FromHandle(((Bitmap)i18nMgr.GetObject(name)).GetHicon());
        }

        public Image getResImageFile(string name)
        {
            // PNG is tried before BMP, and null is returned when neither file exists.
            string filename = getResFile(name + ".png");
            if (File.Exists(filename))
                return dsFormLib.imageFromFile(filename);

            filename = getResFile(name + ".bmp");
            if (File.Exists(filename))
                return dsFormLib.imageFromFile(filename);

            return null;
        }

        public void initGUICtrl()
        {
            dataModel.initDataModel();
        }

        public Form1 createMainForm()
        {
            mainForm = new Form1();
            mainForm.initForm();
            return mainForm;
        }

        public void event_loadBackupServerIni(string filename)
        {
            // The data model reloads the ini, disconnecting first, before the form is told to
            // refresh.
            dataModel.reloadBackupServerIni(filename);
            mainForm.event_loadBackupServerIni();
        }

        public void event_connected()
        {
            mainForm.event_connected();
        }

        public void event_disconnected()
        {
            mainForm.event_disconnected();
        }
    }
}
