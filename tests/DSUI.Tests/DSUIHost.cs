using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form.sysinfo.data;
using DSUI.com.lanmeno.dsclient.ui;
using DSUI.com.lanmeno.dsclient.ui.form;
using DSUI.com.lanmeno.dsclient.ui.mode;
using DSUI.com.lanmeno.dsclient.ui.mode.online;
using DSUI.com.lanmeno.dsclient.ui.mode.online.server;
using DSUI.com.lanmeno.dsclient.ui.net;

namespace DSUI.Tests
{
    /// <summary>
    /// DSUI started by its own Program.Main in the process of DSUITestHost, whose base folder is a
    /// copy of out/, so its tray menu and windows can be looked at and clicked as a user would.
    /// Lives in that process, reached over remoting; every call goes to DSUI's UI thread.
    /// </summary>
    public partial class DSUIHost : MarshalByRefObject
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

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int getpid();

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int kill(int pid, int sig);

        /// <summary>Has Mono write every thread's stack to this process's output (dsui-host.log).</summary>
        public void Dump()
        {
            kill(getpid(), 3);
        }

        /// <summary>How long a call waits for DSUI's UI thread before it fails.</summary>
        public int UITimeout = 90000;

        /// <summary>
        /// Runs f on DSUI's UI thread. A UI thread that doesn't answer in time fails the call
        /// (instead of the remoting call hanging) after Mono wrote every thread's stack (SIGQUIT)
        /// to this process's output, which the fixture keeps in dsui-host.log.
        /// </summary>
        private T OnUI<T>(Func<T> f)
        {
            Form1 form = GUICtrl.getInstance().mainForm;
            IAsyncResult r = form.BeginInvoke(f);
            if (!r.AsyncWaitHandle.WaitOne(UITimeout))
            {
                Dump();
                throw new TimeoutException("DSUI's UI thread did not answer in " + UITimeout / 1000 + " s (thread stacks in dsui-host.log)");
            }
            return (T)form.EndInvoke(r);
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
            ClickNoWait(itemName);
            Thread.Sleep(700);
            OnUI(() => 0);
        }

        /// <summary>Clicks the item as Click does, without waiting for what it starts.</summary>
        public void ClickNoWait(string itemName)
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
        }

        // ---- login and session

        /// <summary>"&lt;mode class&gt;|&lt;login name&gt;" while a mode is logged in, else null.</summary>
        public string LoggedIn()
        {
            return OnUI(() =>
            {
                ModeCtrl mc = GUICtrl.getInstance().modeCtrl;
                return mc != null && mc.loginState == ModeCtrl.LoginState_Login ? mc.GetType().Name + "|" + mc.getLoginName() : null;
            });
        }

        /// <summary>The text of a resource in the current language.</summary>
        public string Res(string key)
        {
            return OnUI(() => GUICtrl.getInstance().getResString(key));
        }

        /// <summary>Which of the given tray icons of the resources the tray shows (by its middle pixel).</summary>
        public string TrayIcon(params string[] names)
        {
            return OnUI(() =>
            {
                System.Drawing.Color shown = GUICtrl.getInstance().mainForm.notifyIcon.Icon.ToBitmap().GetPixel(8, 8);
                foreach (string n in names)
                {
                    if (GUICtrl.getInstance().getResIcon(n).ToBitmap().GetPixel(8, 8) == shown)
                        return n;
                }
                return null;
            });
        }

        /// <summary>What DSUI holds of the user's session: write token, read tokens, policies, watermark text.</summary>
        public string[] SessionData()
        {
            return OnUI(() =>
            {
                SessionData sd = NetCtrl.getInstance().sessionData;
                List<string> policys = new List<string>();
                if (sd.serverPolicy != null && sd.serverPolicy.Policys != null)
                    foreach (var p in sd.serverPolicy.Policys)
                        policys.Add(p.ApplicationName);
                return new string[] { "" + sd.userTokens.WriteToken, string.Join(",", Array.ConvertAll(sd.userTokens.ReadTokens, t => "" + t)),
                    string.Join(",", policys.ToArray()), sd.userSetting.WMInfo.Text };
            });
        }

        /// <summary>The client mode of the agent, asked through DSUI's AgentBroker.</summary>
        public int AgentClientMode()
        {
            return GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().getClientMode();
        }

        /// <summary>Has DSUI's agent dump its state into the file (its troubleshooting command, at DSUI's agent address).</summary>
        public void AgentDump(string file)
        {
            DSShared.com.lanmeno.dsclient.remote.DSAgentUtil.getRemoteObj(GUICtrl.getInstance().dsSettingCtrl).ts_command("dump " + file);
        }

        public int ConnectState()
        {
            return OnUI(() => NetCtrl.getInstance().connectState);
        }

        public bool Shown(string itemName)
        {
            return OnUI(() => item(itemName).Available);
        }

        /// <summary>"&lt;time (ticks)&gt;|&lt;result&gt;" of the mode's last setting change.</summary>
        public string SettingChange()
        {
            return OnUI(() => GUICtrl.getInstance().modeCtrl == null ? null
                : GUICtrl.getInstance().modeCtrl.settingChangeTime.Ticks + "|" + GUICtrl.getInstance().modeCtrl.settingChangeInfo);
        }

        /// <summary>The server events DSUI received, "type|message", and the messages its history window lists (null: no window).</summary>
        public string[] EventHistory(out string[] historyFormRows)
        {
            string[] rows = null;
            string[] list = OnUI(() =>
            {
                List<string> l = new List<string>();
                IDSEventReceiver r = GUICtrl.getInstance().modeCtrl as IDSEventReceiver;
                if (r != null)
                    foreach (ServerEvent e in r.getServerEventCtrl().historyList)
                        l.Add(e.eventType + "|" + e.getEventMsg() + "|" + e.eventState);
                if (GUICtrl.getInstance().historySEForm != null)
                    rows = GUICtrl.getInstance().historySEForm.eventListView.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text).ToArray();
                return l.ToArray();
            });
            historyFormRows = rows;
            return list;
        }

        public void CloseHistory()
        {
            OnUI(() =>
            {
                if (GUICtrl.getInstance().historySEForm != null)
                    GUICtrl.getInstance().historySEForm.Close();
                return 0;
            });
        }

        /// <summary>
        /// The NT domain login as OnlineMC.selectMode runs it for login method 1 when the computer
        /// name and the user's domain differ (under Mono they never do): the mode installed, its
        /// menu set, its login. Its result (0 logged in).
        /// </summary>
        public int NtDomainLogin()
        {
            return OnUI(() =>
            {
                NetCtrl nc = NetCtrl.getInstance();
                nc.initNet();
                nc.checkConnectDS(false);
                ModeCtrl mc = new OnlineNtDomainMC();
                GUICtrl.getInstance().modeCtrl = mc;
                mc.initModeUI();
                int ret = mc.doLoginProcess();
                if (ret != 0)
                    GUICtrl.getInstance().modeCtrl = null;
                return ret;
            });
        }

        /// <summary>The open dialogs of DSUI (not the main form), "type|texts of its labels".</summary>
        public string[] Dialogs()
        {
            return OnUI(() =>
            {
                List<string> l = new List<string>();
                foreach (Form f in openForms())
                {
                    if (f == GUICtrl.getInstance().mainForm || !f.Visible || f.GetType().Name.Contains("Notifier"))
                        continue;
                    l.Add(f.GetType().Name + "|" + string.Join(" ", texts(f).ToArray()));
                }
                return l.ToArray();
            });
        }

        /// <summary>
        /// Closes the dialogs a failed test left open, as their close box does (a failed login's
        /// message keeps the tray menu disabled until it is closed); waits until none is left.
        /// </summary>
        public void CloseDialogs()
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (Dialogs().Length > 0 && sw.ElapsedMilliseconds < 30000)
            {
                OnUI(() =>
                {
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 1 };
                    timer.Tick += delegate
                    {
                        timer.Stop();
                        foreach (Form f in openForms())
                        {
                            if (f != GUICtrl.getInstance().mainForm && f.Visible && !f.GetType().Name.Contains("Notifier"))
                                f.Close();
                        }
                    };
                    timer.Start();
                    return 0;
                });
                Thread.Sleep(500);
            }
        }

        private static List<string> texts(Control c)
        {
            List<string> l = new List<string>();
            foreach (Control child in c.Controls)
            {
                if (child is Label && child.Text.Length > 0)
                    l.Add(child.Text);
                l.AddRange(texts(child));
            }
            return l;
        }

        /// <summary>
        /// Waits for a dialog of the type, fills its text boxes in order (null: leaves them), presses
        /// its OK (or Cancel) button and returns its texts; null when none opened in time.
        /// </summary>
        public string Answer(string type, string[] input, bool ok)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < 60000)
            {
                string text = OnUI(() =>
                {
                    foreach (Form f in openForms())
                    {
                        if (f.GetType().Name != type || !f.Visible)
                            continue;
                        string t = string.Join(" ", texts(f).ToArray());
                        List<TextBox> boxes = new List<TextBox>();
                        collect(f, boxes);
                        boxes.Sort((a, b) => a.TabIndex != b.TabIndex ? a.TabIndex.CompareTo(b.TabIndex) : a.Top.CompareTo(b.Top));
                        for (int i = 0; input != null && i < input.Length && i < boxes.Count; i++)
                        {
                            if (input[i] != null)
                                boxes[i].Text = input[i];
                        }
                        Button b = button(f, ok ? new[] { "okjb" } : new[] { "canceljb", "button1" });
                        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 1 };
                        timer.Tick += delegate { timer.Stop(); b.PerformClick(); };
                        timer.Start();
                        return t;
                    }
                    return null;
                });
                if (text != null)
                {
                    Thread.Sleep(500);
                    return text;
                }
                Thread.Sleep(200);
            }
            return null;
        }

        /// <summary>
        /// Waits for an open window whose type name contains the text (Mono's file and folder
        /// dialogs: "DialogForm"), presses its accept (or OK) button; false when none came.
        /// </summary>
        public bool Accept(string type)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < 30000)
            {
                bool done = OnUI(() =>
                {
                    foreach (Form f in openForms())
                    {
                        if (!f.Visible || !f.GetType().Name.Contains(type))
                            continue;
                        IButtonControl accept = f.AcceptButton ?? okButton(f);
                        if (accept == null)
                            continue;
                        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 1 };
                        timer.Tick += delegate { timer.Stop(); accept.PerformClick(); };
                        timer.Start();
                        return true;
                    }
                    return false;
                });
                if (done)
                {
                    Thread.Sleep(500);
                    return true;
                }
                Thread.Sleep(200);
            }
            return false;
        }

        private static Button okButton(Control c)
        {
            foreach (Control child in c.Controls)
            {
                Button b = child as Button;
                if (b != null && (b.DialogResult == DialogResult.OK || b.Text.Replace("&", "") == "OK"))
                    return b;
                b = okButton(child);
                if (b != null)
                    return b;
            }
            return null;
        }

        private static void collect(Control c, List<TextBox> boxes)
        {
            foreach (Control child in c.Controls)
            {
                if (child is TextBox && child.Visible)
                    boxes.Add((TextBox)child);
                collect(child, boxes);
            }
        }

        private static Button button(Control c, string[] names)
        {
            foreach (Control child in c.Controls)
            {
                if (child is Button && Array.IndexOf(names, child.Name.ToLower()) >= 0)
                    return (Button)child;
                Button b = button(child, names);
                if (b != null)
                    return b;
            }
            return null;
        }

        // ---- the work jobs' windows, reached by reflection

        /// <summary>
        /// The open forms, read again while another thread opens or closes one (DSLib's request
        /// forms run on threads of their own: enumerating the list then throws).
        /// </summary>
        private static List<Form> openForms()
        {
            while (true)
            {
                try
                {
                    return Application.OpenForms.Cast<Form>().ToList();
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        private static Form openForm(string type)
        {
            foreach (Form f in openForms())
            {
                if (f.GetType().Name == type && f.Visible && !f.IsDisposed)
                    return f;
            }
            return null;
        }

        public bool IsOpen(string type)
        {
            return OnUI(() => openForm(type) != null);
        }

        /// <summary>Waits until a window of the type is open (or, with open false, none is).</summary>
        public bool WaitFor(string type, int ms, bool open = true)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms)
            {
                if (IsOpen(type) == open)
                    return true;
                Thread.Sleep(200);
            }
            return false;
        }

        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

        /// <summary>The object at a path of fields and properties ("a.b.c") from a root.</summary>
        private static object walk(object o, string path)
        {
            if (path.Length == 0)
                return o;
            foreach (string name in path.Split('.'))
            {
                int index;
                if (o is System.Collections.IList && int.TryParse(name, out index))
                {
                    // "list.0": an item of a list
                    o = ((System.Collections.IList)o)[index];
                    if (o == null)
                        return null;
                    continue;
                }
                Type t = o.GetType();
                FieldInfo f = null;
                PropertyInfo p = null;
                for (Type c = t; c != null && f == null && p == null; c = c.BaseType)
                {
                    f = c.GetField(name, All | BindingFlags.DeclaredOnly);
                    if (f == null)
                        p = c.GetProperty(name, All | BindingFlags.DeclaredOnly);
                }
                if (f == null && p == null)
                    throw new MissingMemberException(t.FullName, name);
                o = f != null ? f.GetValue(o) : p.GetValue(o, null);
                if (o == null)
                    return null;
            }
            return o;
        }

        private static object root(string type)
        {
            if (type == "GUICtrl")
                return GUICtrl.getInstance();
            Form f = openForm(type);
            if (f == null)
                throw new InvalidOperationException("no open " + type);
            return f;
        }

        private static string text(object o)
        {
            if (o == null)
                return null;
            if (o is System.Collections.IEnumerable && !(o is string))
            {
                List<string> l = new List<string>();
                foreach (object e in (System.Collections.IEnumerable)o)
                    l.Add(text(e));
                return string.Join("\n", l.ToArray());
            }
            return o.ToString();
        }

        /// <summary>The value at a path from an open window of the type (or "GUICtrl"), as text; lists one item a line.</summary>
        public string Get(string type, string path)
        {
            return OnUI(() => text(walk(root(type), path)));
        }

        /// <summary>Sets the field or property at the end of a path (text boxes' Text, check boxes' Checked...).</summary>
        public void Set(string type, string path, string value)
        {
            OnUI(() =>
            {
                int dot = path.LastIndexOf('.');
                object o = walk(root(type), dot < 0 ? "" : path.Substring(0, dot));
                string name = path.Substring(dot + 1);
                PropertyInfo p = o.GetType().GetProperty(name, All);
                if (p != null)
                    p.SetValue(o, Convert.ChangeType(value, p.PropertyType), null);
                else
                {
                    FieldInfo f = o.GetType().GetField(name, All);
                    f.SetValue(o, Convert.ChangeType(value, f.FieldType));
                }
                return 0;
            });
        }

        /// <summary>An argument of Do/Call taken from DSUI: the object at a path from the same window.</summary>
        [Serializable]
        public class At
        {
            public readonly string Path;

            public At(string path)
            {
                Path = path;
            }
        }

        private static object[] resolve(string type, object[] args)
        {
            return Array.ConvertAll(args, a => a is At ? walk(root(type), ((At)a).Path) : a);
        }

        /// <summary>
        /// Calls the method at the end of a path ("fileSelectPanel1.addSelectFile", "OKJB.PerformClick")
        /// from DSUI's message loop, as a user's action comes, without waiting for what it starts.
        /// </summary>
        public void Do(string type, string path, params object[] args)
        {
            OnUI(() =>
            {
                int dot = path.LastIndexOf('.');
                object o = walk(root(type), dot < 0 ? "" : path.Substring(0, dot));
                string name = path.Substring(dot + 1);
                args = resolve(type, args);
                MethodInfo m = null;
                foreach (MethodInfo c in o.GetType().GetMethods(All))
                {
                    if (c.Name == name && c.GetParameters().Length == args.Length)
                        m = c;
                }
                if (m == null)
                    throw new MissingMethodException(o.GetType().FullName, name);
                System.Windows.Forms.Timer t = new System.Windows.Forms.Timer() { Interval = 1 };
                t.Tick += delegate
                {
                    t.Stop();
                    m.Invoke(o, args);
                };
                t.Start();
                return 0;
            });
            Thread.Sleep(300);
        }

        private static object call(object o, string name, object[] args)
        {
            Type t = o as Type ?? o.GetType();
            foreach (MethodInfo c in t.GetMethods(All))
            {
                if (c.Name != name || c.GetParameters().Length != args.Length)
                    continue;
                bool fits = true;
                ParameterInfo[] ps = c.GetParameters();
                for (int i = 0; i < args.Length && fits; i++)
                    fits = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsAssignableFrom(args[i].GetType());
                if (fits)
                    return c.Invoke(o is Type ? null : o, args);
            }
            throw new MissingMethodException(t.FullName, name);
        }

        /// <summary>Calls the method at the end of a path on DSUI's UI thread and waits; its result as text.</summary>
        public string Call(string type, string path, params object[] args)
        {
            return OnUI(() =>
            {
                int dot = path.LastIndexOf('.');
                object o = walk(root(type), dot < 0 ? "" : path.Substring(0, dot));
                return text(call(o, path.Substring(dot + 1), resolve(type, args)));
            });
        }

        /// <summary>
        /// For each item of the list at the path, its members ("fileInfo.Name", "getState()", ...)
        /// joined by '|'.
        /// </summary>
        public string[] Items(string type, string path, params string[] members)
        {
            return OnUI(() =>
            {
                List<string> rows = new List<string>();
                System.Collections.IEnumerable list = (System.Collections.IEnumerable)walk(root(type), path);
                if (list == null)
                    return rows.ToArray();
                foreach (object item in list)
                {
                    List<string> cells = new List<string>();
                    foreach (string m in members)
                    {
                        if (m.EndsWith("()"))
                        {
                            int dot = m.LastIndexOf('.');
                            object o = walk(item, dot < 0 ? "" : m.Substring(0, dot));
                            cells.Add(text(call(o, m.Substring(dot + 1, m.Length - dot - 3), new object[0])));
                        }
                        else
                            cells.Add(text(walk(item, m)));
                    }
                    rows.Add(string.Join("|", cells.ToArray()));
                }
                return rows.ToArray();
            });
        }

        /// <summary>A static method of a type of DSUI's assemblies ("MINOZA.FileFormat, MINOZA"), on the calling thread.</summary>
        public string Static(string type, string method, params object[] args)
        {
            return text(call(Type.GetType(type, true), method, args));
        }

        /// <summary>Members ("MaxOpenTimes", "ACL"...) of the custom payload of a MINOZA file's header (a free-view file's limits).</summary>
        public string[] Payload(string file, params string[] members)
        {
            object format = Type.GetType("MINOZA.FileFormat, MINOZA", true).GetField("Default").GetValue(null);
            object payload = call(format, "GetCustomPayload", new object[] { file });
            return Array.ConvertAll(members, m => text(walk(payload, m)));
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
