using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DSUI.com.lanmeno.dsclient.ui;
using DSUI.com.lanmeno.dsclient.ui.log;

namespace DSUI.Tests
{
    /// <summary>
    /// The rows of an object list selected, the agent's troubleshooting commands, the client
    /// information, the user's setting files and the operation-log queue files.
    /// </summary>
    public partial class DSUIHost
    {
        /// <summary>
        /// Selects the rows of an open window's object list (at the path) whose member reads as one
        /// of the values, as a user's click on them does.
        /// </summary>
        public void SelectRows(string type, string listPath, string member, params string[] values)
        {
            OnUI(() =>
            {
                object view = walk(root(type), listPath);
                List<object> rows = new List<object>();
                foreach (object o in (IEnumerable)view.GetType().GetProperty("Objects").GetValue(view, null))
                {
                    if (Array.IndexOf(values, text(walk(o, member))) >= 0)
                        rows.Add(o);
                }
                view.GetType().GetMethod("SelectObjects").Invoke(view, new object[] { rows });
                return 0;
            });
        }

        /// <summary>A troubleshooting command to DSUI's agent ("monitor Enable true", "dump file").</summary>
        public void AgentCommand(string command)
        {
            DSShared.com.lanmeno.dsclient.remote.DSAgentUtil.getRemoteObj(GUICtrl.getInstance().dsSettingCtrl).ts_command(command);
        }

        /// <summary>The client information DSUI sends the server ("login;host;ip;mac;host ID").</summary>
        public string ClientInfo()
        {
            return OnUI(() => DSUI.com.lanmeno.dsclient.ui.net.NetCtrl.getInstance().getClientInfo().ToString());
        }

        /// <summary>A file of the user's setting folder (AvailableList.ini, IncludeList.ini), as DSUI finds it.</summary>
        public string UserSettingPath(string name)
        {
            return DSShared.com.lanmeno.dsclient.util.GUtilCtrl.getInstance().getUserSettingPath(name);
        }

        /// <summary>The queue files (waiting and being sent) of the mode's operation-log controllers that exist.</summary>
        public string[] LogQueueFiles()
        {
            return OnUI(() =>
            {
                List<string> files = new List<string>();
                LogMgr mgr = GUICtrl.getInstance().modeCtrl.logMgr;
                foreach (FieldInfo f in typeof(LogMgr).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                {
                    LogCtrl c = f.GetValue(mgr) as LogCtrl;
                    if (c == null)
                        continue;
                    foreach (string file in new[] { c.logTmpFilename, c.logSendFilename })
                    {
                        if (File.Exists(file))
                            files.Add(file);
                    }
                }
                return files.ToArray();
            });
        }
    }
}
