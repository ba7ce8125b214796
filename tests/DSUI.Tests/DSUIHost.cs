using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form.sysinfo.data;
using DSUI.com.lanmeno.dsclient.ui;
using DSUI.com.lanmeno.dsclient.ui.form;

namespace DSUI.Tests
{
    /// <summary>
    /// DSUI started by its own Program.Main inside an AppDomain whose base is a copy of out/, so
    /// its tray menu and windows can be looked at and clicked as a user would. Lives in that
    /// AppDomain; every call goes to DSUI's UI thread. One DSUI a process: its start holds the
    /// machine-wide DSUI mutex.
    /// </summary>
    public class DSUIHost : MarshalByRefObject
    {
        private Thread uiThread;
        public bool splashShown;
        private Exception startError;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Start()
        {
            MethodInfo main = typeof(Form1).Assembly.GetType("DSUI.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            uiThread = new Thread(() =>
            {
                try
                {
                    main.Invoke(null, new object[] { new string[0] });
                }
                catch (Exception e)
                {
                    startError = e;
                }
            });
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.IsBackground = true;
            uiThread.Start();

            // The splash shows while the start runs, then hides; the menu is usable after that.
            // GUICtrl is looked at only once the start made it (getInstance would make it before the
            // start has found its folder).
            FieldInfo instance = typeof(GUICtrl).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < 120000)
            {
                GUICtrl gui = (GUICtrl)instance.GetValue(null);
                Form1 f = gui == null ? null : gui.mainForm;
                // The splash is looked at without waiting for the UI thread, which is busy
                // showing it.
                splashShown |= f != null && f.Visible;
                if (f != null && f.IsHandleCreated && splashShown)
                {
                    bool ready = (bool)f.Invoke((Func<bool>)(() => !f.Visible && f.contextMenuStrip1.Enabled && f.notifyIcon.Visible));
                    if (ready && splashShown)
                        return;
                }
                Thread.Sleep(20);
            }
            GUICtrl g = (GUICtrl)instance.GetValue(null);
            throw new Exception("DSUI did not come up to its tray (GUICtrl " + (g != null) + ", main form " + (g != null && g.mainForm != null)
                + ", splash seen " + splashShown + ", UI thread " + uiThread.ThreadState + ") " + startError);
        }

        private T OnUI<T>(Func<T> f)
        {
            return (T)GUICtrl.getInstance().mainForm.Invoke(f);
        }

        private ToolStripMenuItem item(string name)
        {
            return (ToolStripMenuItem)typeof(Form1).GetField(name).GetValue(GUICtrl.getInstance().mainForm);
        }

        public bool TrayIconShown()
        {
            return OnUI(() => GUICtrl.getInstance().mainForm.notifyIcon.Visible && GUICtrl.getInstance().mainForm.notifyIcon.Icon != null);
        }

        /// <summary>"name:shown,enabled" for each item of the tray menu and its submenus.</summary>
        public string[] MenuState()
        {
            return OnUI(() =>
            {
                List<string> list = new List<string>();
                Action<ToolStripItemCollection> walk = null;
                walk = items =>
                {
                    foreach (ToolStripItem i in items)
                    {
                        list.Add(i.Name + ":" + (i.Available ? "shown" : "hidden") + "," + (i.Enabled ? "enabled" : "disabled"));
                        if (i is ToolStripMenuItem)
                            walk(((ToolStripMenuItem)i).DropDownItems);
                    }
                };
                walk(GUICtrl.getInstance().mainForm.contextMenuStrip1.Items);
                return list.ToArray();
            });
        }

        public string Text(string itemName)
        {
            return OnUI(() => item(itemName).Text);
        }

        public bool Checked(string itemName)
        {
            return OnUI(() => item(itemName).Checked);
        }

        /// <summary>
        /// Clicks the item from DSUI's own message loop, as a user's click comes (a delegate sent
        /// with Invoke runs in the caller's culture under Mono, which the language items change).
        /// </summary>
        public void Click(string itemName)
        {
            OnUI(() =>
            {
                System.Windows.Forms.Timer t = new System.Windows.Forms.Timer() { Interval = 1 };
                t.Tick += delegate
                {
                    t.Stop();
                    item(itemName).PerformClick();
                };
                t.Start();
                return 0;
            });
            Thread.Sleep(700);
            OnUI(() => 0);
        }

        // ---- the system config window

        public bool SysConfigOpen()
        {
            return OnUI(() => GUICtrl.getInstance().sysConfigForm != null);
        }

        public string[] SysConfigFields()
        {
            return OnUI(() =>
            {
                SystemConfigForm f = GUICtrl.getInstance().sysConfigForm;
                return new string[] { f.masterIPTF.Text, f.masterPortMTF.Text };
            });
        }

        public void SysConfigSave(string ip, string port)
        {
            OnUI(() =>
            {
                SystemConfigForm f = GUICtrl.getInstance().sysConfigForm;
                f.masterIPTF.Text = ip;
                f.masterPortMTF.Text = port;
                ((Button)typeof(SystemConfigForm).GetField("OKJB", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(f)).PerformClick();
                return 0;
            });
            Thread.Sleep(300);
        }

        public void SysConfigCancel()
        {
            OnUI(() =>
            {
                SystemConfigForm f = GUICtrl.getInstance().sysConfigForm;
                ((Button)typeof(SystemConfigForm).GetField("cancelJB", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(f)).PerformClick();
                return 0;
            });
            Thread.Sleep(300);
        }

        // ---- the system information window

        /// <summary>The rows of the open system information window, "group|name|value".</summary>
        public string[] SysInfoRows()
        {
            return OnUI(() =>
            {
                var ctrl = GUICtrl.getInstance().sysInfoCtrl;
                if (ctrl.sysInfoForm == null || ctrl.sysInfoList == null)
                    return null;
                List<string> rows = new List<string>();
                foreach (InfoData d in ctrl.sysInfoList)
                    rows.Add(d.typeStr + "|" + d.nameStr + "|" + d.valueStr);
                return rows.ToArray();
            });
        }

        public void SysInfoClose()
        {
            OnUI(() =>
            {
                GUICtrl.getInstance().sysInfoCtrl.setLogoutSuccessUI();
                return 0;
            });
        }
    }
}
