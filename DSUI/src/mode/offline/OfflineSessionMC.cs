/*
 * Offline mode for a session license that also runs a background server check. The check object is
 * built with the instance, and its loop is started on a new thread once the base login has
 * succeeded. It is stopped after the base logout UI reset, which also closes its retry form.
 */
using System.Windows.Forms;
using System.Threading;

using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.sysinfo;
using DSLib.com.lanmeno.dslib.form.sysinfo.data;

using DSShared.com.lanmeno.dsclient.@base;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.controls;
using ClientStub_CSharp;
using DSShared.com.lanmeno.dsclient.policy;

using DSUI.com.lanmeno.dsclient.ui.agent;
using DSUI.com.lanmeno.dsclient.ui.form;
using DSUI.com.lanmeno.dsclient.ui.mode.uimode;
using DSUI.com.lanmeno.dsclient.ui.mode.data;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.net.data;
using DSUI.com.lanmeno.dsclient.ui.report;

namespace DSUI.com.lanmeno.dsclient.ui.mode.offline
{
    public class OfflineSessionMC : OfflineMC
    {
        private Thread coThreadInstance;
        private CheckCanOnlineThread checkOnlineThread;

        public OfflineSessionMC(string filename):base(filename)
        {
            checkOnlineThread = new CheckCanOnlineThread(this);
        }


        public override string getModelLabel()
        {
            return GUICtrl.getInstance().getResString("InfoMsg_OfflineSessionMC_1");
        }

        public override int loginSuccess()
        {
            // The base result is not used, and the method returns 0. The thread starts only after
            // base.loginSuccess has set up the UI, log sync and alert monitor.
            base.loginSuccess();

            //SessionLicense
            coThreadInstance = GUICtrl.getInstance().newThread(new ThreadStart(checkOnlineThread.run));
            coThreadInstance.Start();
            return 0;
        }

        public override void setLogoutSuccessUI()
        {
            base.setLogoutSuccessUI();

            // Runs after the base logout steps, so the check loop ends only once the agent and
            // monitors are stopped.
            checkOnlineThread.stopThread();
        }

    }
}
