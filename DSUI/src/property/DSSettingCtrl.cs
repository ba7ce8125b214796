/*
 * Extends the shared settings controller with UI steps that edit and save server addresses and
 * refresh the settings file. There are two ways to edit the servers. modifyProperty shows the
 * system config form modally and applies the result itself. modifyProperty_2 only fills and shows
 * the form; modifyProperty_2_Do later reads it back from GUICtrl.sysConfigForm and applies it.
 * Both apply paths write slots 0 and 1 of servers, save with writeIni and raise the server-update
 * event. A template ini with a higher Updator version is applied by starting an external updater
 * process.
 */
using System;
using System.IO;
using DSLib.com.lanmeno.dslib.util;
using DSDebug = DSUI.com.lanmeno.dsclient.ui.DSDebug;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.mode.uimode;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSShared.com.lanmeno.dsclient.property;

namespace DSUI.com.lanmeno.dsclient.ui.property
{
    /// <summary>
    /// UI version of DSSettingCtrl
    /// </summary>
    public class DSSettingCtrl : DSShared.com.lanmeno.dsclient.property.DSSettingCtrl
    {
        public static DSSettingCtrl getInstance()
        {
            // Returns the instance held by GUICtrl, not a new one, so all callers share the same
            // settings.
            return GUICtrl.getInstance().dsSettingCtrl;
        }

        public void setDSSettingByPS_BeforeLogin()
        {
            bool isModify = false;
            // The agent type read from the ini is mapped to a session type together with
            // init_AgentVersion. The file is rewritten only when that mapping differs from the
            // stored init_SessionType, so an unchanged value causes no write.
            int sessionType = UIMode.getPSAgentTypeByINI();
            int sessionType2 = NetCtrl.getInstance().getSessionType(sessionType, init_AgentVersion);
            if (sessionType2 != init_SessionType)
            {
                init_SessionType = sessionType2;
                isModify = true;
            }
            if (isModify)
            {
                writeIni();
            }
        }

        /// <summary>
        /// this method must be run in the main thread which start message loop. 
        /// </summary>
        /// <returns></returns>
        public int modifyProperty()
        {
            // An existing sysConfigForm means the dialog is already open; 1 is returned, as for a
            // cancelled dialog, and nothing is changed.
            if (GUICtrl.getInstance().sysConfigForm != null)
            {
                return 1;
            }
            
            GUICtrl.getInstance().sysConfigForm = new DSUI.com.lanmeno.dsclient.ui.form.SystemConfigForm();
            DSUI.com.lanmeno.dsclient.ui.form.SystemConfigForm form = GUICtrl.getInstance().sysConfigForm;           

            // init master, slave ip, port
            if (servers.Count >= 1)
            {
                ServerIP si = (ServerIP)servers[0];
                // An entry with an empty ip leaves the form's fields at their defaults.
                if (si.ip.Length > 0)
                {
                    form.masterIPTF.Text = si.ip;
                    form.masterPortMTF.Text = "" + si.port;
                }
            }
            if (servers.Count >= 2)
            {
                ServerIP si = (ServerIP)servers[1];
                if (si.ip.Length > 0)
                {
                    form.slaveIPTF.Text = si.ip;
                    form.slavePortMTF.Text = "" + si.port;
                }
            }
            
            // set probe ip, port label
            if (init_DSCloudID != null && init_DSCloudID != "")
            {
                string label = String.Format("Probe Server: {0}:{1}", init_ProbeIP, init_ProbePort);
                form.probeLabel.Text = label;
                form.probeLabel.Visible = true;
            }
            else
            {
                form.probeLabel.Visible = false;
            }           
            // Blocks until the dialog closes; form.isOk then decides whether the edits are
            // applied.
            form.ShowDialog();

            if (form.isOk)
            {                
                ServerIP si = new ServerIP();
                si.name = "ServerIP0";
                si.ip = form.masterIPTF.Text.Trim();
                try
                {
                    // A port that is not a whole number, including an empty field, falls back to
                    // 80. For example, "abc" gives 80 and "8080" gives 8080.
                    si.port = Convert.ToInt32(form.masterPortMTF.Text.Trim());
                }
                catch (Exception)
                {
                    si.port = 80;
                }
                // Slot 0 is replaced when it exists, otherwise appended. With an empty list the
                // master lands at index 0 and the slave, appended next, at index 1.
                if (servers.Count >= 1)
                {
                    servers[0] = si;
                }
                else
                {
                    servers.Add(si);
                }

                // slave
                si = new ServerIP();
                si.name = "ServerIP1";
                si.ip = form.slaveIPTF.Text.Trim();
                try
                {
                    si.port = Convert.ToInt32(form.slavePortMTF.Text.Trim());
                }
                catch (Exception)
                {
                    si.port = 80;
                }
                if (servers.Count >= 2)
                {
                    servers[1] = si;
                }
                else
                {
                    servers.Add(si);
                }

                writeIni();

                GUICtrl.getInstance().eventCtrl.event_after_DLPServerIPUpdate();
            }

            // Returns 0 when the user confirmed the dialog and 1 otherwise.
            if (form.isOk) return 0;
            else return 1;
        }

        /// <summary>
        /// shows after System Config dialog
        /// this method can call both of the main thread and other thread.
        /// because it use thread safe method. 
        /// </summary>
        public void modifyProperty_2()
        {
            // If the form is already open it is brought forward instead of building a second one.
            if (GUICtrl.getInstance().sysConfigForm != null)
            {
                GUICtrl.getInstance().sysConfigForm.Activate();
                return;
            }

            GUICtrl.getInstance().sysConfigForm = new DSUI.com.lanmeno.dsclient.ui.form.SystemConfigForm();
            DSUI.com.lanmeno.dsclient.ui.form.SystemConfigForm form = GUICtrl.getInstance().sysConfigForm;

            // init master, slave ip, port
            if (servers.Count >= 1)
            {
                ServerIP si = (ServerIP)servers[0];
                if (si.ip.Length > 0)
                {
                    form.masterIPTF.Text = si.ip;
                    form.masterPortMTF.Text = "" + si.port;
                }
            }
            if (servers.Count >= 2)
            {
                ServerIP si = (ServerIP)servers[1];
                if (si.ip.Length > 0)
                {
                    form.slaveIPTF.Text = si.ip;
                    form.slavePortMTF.Text = "" + si.port;
                }
            }

            // set probe ip, port label
            if (init_DSCloudID != null && init_DSCloudID != "")
            {
                string label = String.Format("Probe Server: {0}:{1}", init_ProbeIP, init_ProbePort);
                form.probeLabel.Text = label;
                form.probeLabel.Visible = true;
            }
            else
            {
                form.probeLabel.Visible = false;
            }               

            // Only shows the form and writes nothing; applying the edits is left to
            // modifyProperty_2_Do.
            GUICtrl.getInstance().dsFormLib.showForm(form, null);
        }

        public void modifyProperty_2_Do()
        {
            // Reads the form stored on GUICtrl, so this must run while sysConfigForm still refers
            // to the form filled by modifyProperty_2; if the field is null, the first access
            // throws.
            DSUI.com.lanmeno.dsclient.ui.form.SystemConfigForm form = GUICtrl.getInstance().sysConfigForm;
            
            ServerIP si = new ServerIP();
            si.name = "ServerIP0";
            si.ip = form.masterIPTF.Text.Trim();
            try
            {
                si.port = Convert.ToInt32(form.masterPortMTF.Text.Trim());
            }
            catch (Exception)
            {
                si.port = 80;
            }
            // Same rules as modifyProperty: replace the slot when the index exists, otherwise
            // append, and fall back to port 80 on bad input.
            if (servers.Count >= 1)
            {
                servers[0] = si;
            }
            else
            {
                servers.Add(si);
            }

            // slave
            si = new ServerIP();
            si.name = "ServerIP1";
            si.ip = form.slaveIPTF.Text.Trim();
            try
            {
                si.port = Convert.ToInt32(form.slavePortMTF.Text.Trim());
            }
            catch (Exception)
            {
                si.port = 80;
            }
            if (servers.Count >= 2)
            {
                servers[1] = si;
            }
            else
            {
                servers.Add(si);
            }

            writeIni();

            // Unlike modifyProperty, this path also notifies the user through a notify-icon
            // balloon tip.
            GUICtrl.getInstance().setNotifyIconBalloonTip(GUICtrl.getInstance().getResString("InfoMsg_PropertyCtrl_Msg1"));

            GUICtrl.getInstance().eventCtrl.event_after_DLPServerIPUpdate();

        }

        /// <summary>
        /// if DSSetting Template file exist and 
        /// template file has higher version then current setting file,
        /// then return true
        /// </summary>
        /// <param name="templateIniFilename"></param>
        /// <returns></returns>
        public bool isNeedUpdateByUpdator(string templateIniFilename)
        {
            // A missing template means no update is needed.
            if (!File.Exists(templateIniFilename)) return false;

            // Both versions come from the Updator section, with -1 when the key is missing.
            // Template 3 with the current key missing (-1) gives true; 3 against 3 gives false. A
            // template without the key reads -1 and never exceeds the current value.
            int version = DSShared.com.lanmeno.dsclient.util.NativeMethods.getPrivateProfileInt(
                "Updator", "Version", -1, templateIniFilename);

            int version2 = DSShared.com.lanmeno.dsclient.util.NativeMethods.getPrivateProfileInt(
                "Updator", "Version", -1, iniFilename);

            if (version <= version2) return false;

            return true;
        }
        
        public void updateByUpdator(string templateIniFilename)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
                psi.FileName = "DSSettingUpdator.exe";
                // The path is wrapped in quotes so that a path containing spaces reaches the
                // updater as one argument.
                psi.Arguments = "\"" + templateIniFilename + "\"";
                psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                psi.CreateNoWindow = true;
                // The process is started without waiting for it; a failure to start is logged and
                // not rethrown.
                System.Diagnostics.Process.Start(psi);
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

    }
}
