/*
 * Starts, finds, reaches and stops the separate agent process that the UI drives over a remote
 * channel, and exits the client if that agent ends on its own. Each start path clears
 * UISettingCtrl.DSAgent_Exit_Code, launches the agent executable with a built argument string, and
 * hooks its exit through keepExitCode. It then has createRemoteChannel poll the agent until it
 * answers. On success it records the UI mode, sets isWork and starts a watcher thread that blocks
 * on the agent's session mutex. stopAgent and killAgent clear isWork first, so the watcher's
 * wake-up after an expected exit does not close the client.
 */
using DSShared.com.lanmeno.dsclient.remote;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;
using System;
using System.Windows.Forms;
using System.Diagnostics;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSUI.com.lanmeno.dsclient.ui.command;
using DSShared.com.lanmeno.dsclient.serverproxy;
using DSShared.com.lanmeno.dsclient.watcher;
using DSShared.com.lanmeno.security;
using DSLib.com.lanmeno.util;
using System.Threading;
using DSShared.com.lanmeno.dsclient.transfer;
using DSShared.com.lanmeno.dsclient.property;
using System.Collections.Concurrent;
using DSShared.com.lanmeno.dsclient.sessionfile;
using UISettingCtrl = DSUI.com.lanmeno.dsclient.ui.property.UISettingCtrl;

namespace DSUI.com.lanmeno.dsclient.ui.broker
{
    public class AgentBroker
    {

        /// <summary>
        /// Read by the watcher thread once the agent's session mutex wait returns: true there means
        /// the agent ended without stopAgent or killAgent, and the client is exited. Each
        /// successful start sets it true; stopAgent and killAgent set it false before the agent
        /// goes away.
        /// </summary>
        public bool isWork = true;

        /// <summary>
        /// Taken from the agent's getUIMode on reconnect, fixed to 1 for the exchange start and 5
        /// for the Adp start, and otherwise the caller's uiMode.
        /// </summary>
        private int agent_ui_mode;

        /// <summary>
        /// True only while checkAgentThreadFunc is blocked in the mutex wait; stopAgent joins the
        /// watcher only in that case.
        /// </summary>
        private bool isWaiting = false;

        private ManualResetEvent checkAgentThreadEvent = new ManualResetEvent(false);

        /// <summary>
        /// Overwritten by every successful start or reconnect; stopAgent clears it after its
        /// optional join.
        /// </summary>
        private Thread checkAgentThread = null;

        /// <summary>
        /// Last process launched by any startAgentProcess overload. keepExitCode's handler ignores
        /// exits of any other process, and stopAgent waits on this one when its stop request
        /// throws.
        /// </summary>
        private Process startedAgent = null;

        public AgentBroker()
        {
         
        }

        /// <summary>
        /// Looks the remote object up again on each call, using the settings singleton, so every
        /// isAlive or getUIMode call goes through a fresh lookup.
        /// </summary>
        protected DSAgentInterface getRemoteObj()
        {
            return DSAgentUtil.getRemoteObj(DSUI.com.lanmeno.dsclient.ui.property.DSSettingCtrl.getInstance());
        }

        /// <summary>
        /// Both paths return an adapter: a failed lookup is logged and wrapped as a null target
        /// instead of being thrown to the caller.
        /// </summary>
        public DSAgentInterface getRemoteObjAdapter()
        {
            try
            {
                return new AgentInterfaceAdapter(getRemoteObj());
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return new AgentInterfaceAdapter(null);
            }
        }

        /// <summary>
        /// Returns 0 only when channel creation returns 0 and the agent then answers within the
        /// timeout; a nonzero creation result, a failed wait or any exception gives -1. The channel
        /// must exist first because the wait polls through getRemoteObj.
        /// </summary>
        public int createRemoteChannel(int pid)
        {
            try
            {
                if (DSAgentUtil.createRemoteChannel(DSUI.com.lanmeno.dsclient.ui.property.DSSettingCtrl.getInstance()) != 0)
                {
                    Logger.getInstance().logMsg("AgentBroker.createRemoteChannel error.");
                    return -1;
                }

                if (!this.waitForRemoteChannel(pid))
                    return -1;
                return 0;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return -1;
            }
        }

        /// <summary>
        /// Polls about once a second and returns true on the first isAlive answer. Each round first
        /// ends the wait if the process is gone or an exit code was recorded. If the configured
        /// timeout is 30000 ms, roughly 30 failed rounds pass before false is returned.
        /// </summary>
        public bool waitForRemoteChannel(int pid)
        {
            DateTime start = DateTime.Now;
            Exception lastEx = null;
            while (true)
            {
                try
                {
                    if (Process.GetProcessById(pid) == null)
                    {
                        Logger.getInstance().logMsg("[AgentBroker.waitForRemoteChannel] 己經找不到 DSAgent(" + pid + "), 結束 waitForRemoteChannel.");
                        return false;
                    }
                }
                catch (Exception e)
                {
                    Logger.getInstance().logMsg("[AgentBroker.waitForRemoteChannel] 己經找不到 DSAgent(" + pid + "), 結束 waitForRemoteChannel.");
                    Logger.getInstance().logException(e);
                    return false;
                }

                // keepExitCode's Exited handler sets this when a started agent ends, which stops
                // the wait early instead of running to the timeout. An agent ending with code 0
                // leaves it 0, so that case ends through the process check on the next round.
                if (UISettingCtrl.DSAgent_Exit_Code != 0)
                {
                    Logger.getInstance().logMsg("[AgentBroker.waitForRemoteChannel] DSAgent(" + pid + "), 己經設定了 DSAgent_Exit_Code, 結束 waitForRemoteChannel.");
                    return false;
                }

                try
                {
                    if (getRemoteObj().isAlive())
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    // Failures are expected while the agent is still starting: only the last
                    // exception is kept, and its details are logged only if the wait times out.
                    lastEx = e;
                    Logger.getInstance().logMsg("[AgentBroker.waitForRemoteChannel] 無法連結至 DSAgent, 繼續嘗試連結中...");
                }

                // Elapsed time is measured after the remote call, so a slow isAlive call counts
                // toward the timeout.
                TimeSpan duration = DateTime.Now - start;
                if (duration.TotalMilliseconds > ConfigListCtrl.getInstance().WaitForDSAgentStartTimeout)
                {
                    if (lastEx != null)
                    {
                        Logger.getInstance().logException(lastEx);
                    }
                    Logger.getInstance().logMsg("[AgentBroker.waitForRemoteChannel] 超過 timeout (" + duration.TotalMilliseconds + " ms), 結束 waitForRemoteChannel.");
                    return false;
                }
                Thread.Sleep(1000);
            }
        }
        public void closeRemoteChannel()
        {
        }

        /// <summary>
        /// Attaches to an agent already running in this session instead of starting one; returns 0
        /// on success, -1 if none is found or it cannot be reached. The found process gets no exit
        /// handler, so its exit never sets DSAgent_Exit_Code and the wait ends through the process
        /// check or the timeout.
        /// </summary>
        public int connectToAliveAgent()
        {

            UISettingCtrl.DSAgent_Exit_Code = 0;
            Process process = findDSAgent();

            if (process == null)
                return -1;

            try
            {
                if (createRemoteChannel(process.Id) != 0)
                {
                    // A found agent that cannot be reached within the wait is killed before -1 is
                    // returned.
                    process.Kill();
                    return -1;
                }
                // Checked again after the wait succeeded; a false answer here also kills the
                // agent.
                if (!getRemoteObj().isAlive())
                {
                    process.Kill();
                    return -1;
                }

                // The UI mode is read from the running agent, since this path does not pass one
                // in.
                agent_ui_mode = getRemoteObj().getUIMode();

                this.isWork = true;
                checkAgentThreadEvent.Reset();
                // A new watcher is started on every successful connect; the previous reference is
                // replaced, not joined.
                checkAgentThread = new Thread(checkAgentThreadFunc);
                checkAgentThread.Start();

                return 0;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                try
                {
                    if (process != null)
                        process.Kill();
                }
                catch (Exception)
                {
                }
                return -1;
            }
        }

        /// <summary>
        /// The agent tells why it ends by its exit code (Global.DSAgent_Exit_Code_*): when an agent
        /// started here ends, its code is kept in UISettingCtrl.DSAgent_Exit_Code, where the wait
        /// for the agent's start and the start failure's message read it. Linux keeps only the low
        /// 8 bits of an exit code: such a code is taken as the agent's code with those bits. Only the
        /// last agent started counts.
        /// </summary>
        private void keepExitCode(Process proc)
        {
            startedAgent = proc;
            // Exited is raised only when EnableRaisingEvents is true; it runs on a thread-pool
            // thread, so DSAgent_Exit_Code is written from outside the UI thread.
            proc.EnableRaisingEvents = true;
            proc.Exited += delegate
            {
                if (proc != startedAgent)
                    return;
                int code = proc.ExitCode;
                // Only negative RetValue members are matched, by their low 8 bits. If a member has
                // value -2, its low byte is 0xFE = 254, so an exit code of 254 becomes -2. A full
                // -2 code stays -2, because 254 is not -2.
                foreach (DSUI.com.lanmeno.dsclient.ui.mode.RetValue v in Enum.GetValues(typeof(DSUI.com.lanmeno.dsclient.ui.mode.RetValue)))
                {
                    if ((int)v < 0 && ((int)v & 0xFF) == code)
                        code = (int)v;
                }
                UISettingCtrl.DSAgent_Exit_Code = code;
            };
        }

        public Process startAgentProcess()
        {
            Process proc = null;
            try
            {
                // Starts the agent for the exchange start with fixed values 1 and 1 after the
                // quoted Global.DSMagicCMD token, followed by the client's own arguments.
                ProcessStartInfo processStartInfo = new ProcessStartInfo(Global.DSAgentExe);
                processStartInfo.WorkingDirectory = Global.CurrentDirectory;

                
                string arg = "";
                // Joins the client's arguments with single spaces and adds no quoting: ["a", "b"]
                // gives "a b", and null or empty arguments give "".
                if (GUICtrl.getInstance().args == null || GUICtrl.getInstance().args.Length == 0)
                { }
                else
                {
                    foreach (string avalue in GUICtrl.getInstance().args)
                    {
                        if (arg.Length != 0)
                            arg += " ";
                        arg += avalue;
                    }
                }

                // The auto-exit time is put in front of the joined arguments. With time 0 and "a
                // b" the result is "0 a b". With time 0 and no arguments it stays "". With time 30
                // and no arguments it is "30 ", including the trailing space.
                if (GUICtrl.getInstance().dsSettingCtrl.init_ExchangeAutoExitTime == 0)
                {
                    if (arg.Length != 0)
                        arg = "0 " + arg;
                }
                else
                {
                    arg = GUICtrl.getInstance().dsSettingCtrl.init_ExchangeAutoExitTime + " " + arg;
                }

                // An empty string adds nothing after the two fixed values. Otherwise the string
                // follows them after one more space.
                if (arg.Length == 0)
                {
                    processStartInfo.Arguments = " \"\x01" + Global.DSMagicCMD + "\" " + 1 + " " + 1;
                }
                else
                {
                    processStartInfo.Arguments = " \"\x01" + Global.DSMagicCMD + "\" " + 1 + " " + 1 + " " + arg;
                }
                

                proc = Process.Start(processStartInfo);
                // Hooked right after the start, so this process becomes startedAgent and its exit
                // code is the one recorded.
                keepExitCode(proc);
                Logger.getInstance().logMsg("[DSUI] start startAgentProcess( exchange ) ... (PID: " + proc.Id + ")");
                return proc;
            }
            catch (Exception e)
            {
                // On any failure the partly started process is killed and null is returned; a
                // failing Kill is swallowed so the null return still happens.
                Logger.getInstance().logException(e);
                try
                {
                    if (proc != null)
                        proc.Kill();
                }
                catch (Exception)
                {
                }
                return null;
            }
        }

        /// <summary>
        /// Starts the agent for the Adp start with fixed values 4 and 5. It differs from the
        /// exchange start in how the auto-exit time is placed: it is appended after the joined
        /// arguments, and nothing is added when it is 0.
        /// </summary>
        public Process startAgentProcess_Adp()
        {
            Process proc = null;
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo(Global.DSAgentExe);
                processStartInfo.WorkingDirectory = Global.CurrentDirectory;

                
                string args = "";
                if (GUICtrl.getInstance().args == null || GUICtrl.getInstance().args.Length == 0)
                { }
                else
                {
                    foreach (string avalue in GUICtrl.getInstance().args)
                    {
                        if (args.Length != 0)
                            args += " ";
                        args += avalue;
                    }
                }


                if (GUICtrl.getInstance().dsSettingCtrl.init_ExchangeAutoExitTime == 0)
                {
                }
                else
                {
                    // Examples: "a" with time 30 gives "a 30". No arguments with time 30 gives "
                    // 30", with a leading space, so the final string has two spaces before 30.
                    args = args + " " + GUICtrl.getInstance().dsSettingCtrl.init_ExchangeAutoExitTime;
                }

                if (args.Length == 0)
                {
                    processStartInfo.Arguments = " \"\x01" + Global.DSMagicCMD + "\" " + 4 + " " + 5;
                }
                else
                {
                    processStartInfo.Arguments = " \"\x01" + Global.DSMagicCMD + "\" " + 4 + " " + 5 + " " + args;
                }
                // Only this start path writes its final argument string to the debug log.
                DSDebug.getInstance().logDebug("AgentBroker.startAgentProcess_Adp", processStartInfo.Arguments);

                proc = Process.Start(processStartInfo);
                keepExitCode(proc);
                Logger.getInstance().logMsg("[DSUI] start startAgentProcess_Adp() ... (PID: " + proc.Id + ")");
                return proc;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                try
                {
                    if (proc != null)
                        proc.Kill();
                }
                catch (Exception)
                {
                }
                return null;
            }
        }

        /// <summary>
        /// Passes mode, uimode, ip, port and account as space-separated, unquoted fields after the
        /// token, so each value must hold no spaces to stay one argument.
        /// </summary>
        public Process startAgentProcess(int mode, int uimode, string ip, int port, string account)
        {
            Process proc = null;
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo(Global.DSAgentExe);
                processStartInfo.WorkingDirectory = Global.CurrentDirectory;

                processStartInfo.Arguments = " \"\x01" + Global.DSMagicCMD + "\" " + mode + " " + uimode + " " + ip + " " + port + " " + account;

              
                proc = Process.Start(processStartInfo);
                keepExitCode(proc);
                Logger.getInstance().logMsg("[DSUI] start startAgentProcess( online ) ... (PID: " + proc.Id + ")");
                return proc;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                try
                {
                    if (proc != null)
                        proc.Kill();
                }
                catch (Exception)
                {
                }
                return null;
            }
        }

        /// <summary>
        /// Unlike the online overload, the file name is wrapped in double quotes, so a path
        /// containing spaces reaches the agent as one argument.
        /// </summary>
        public Process startAgentProcess(int mode, int uimode, string plfFilename)
        {
            Process proc = null;
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo(Global.DSAgentExe);
                processStartInfo.WorkingDirectory = Global.CurrentDirectory;

                processStartInfo.Arguments = " \"\x01" + Global.DSMagicCMD + "\" " + mode + " " + uimode + " \"" + plfFilename + "\"";

             
                proc = Process.Start(processStartInfo);
                keepExitCode(proc);
                Logger.getInstance().logMsg("[DSUI] start startAgentProcess( offline ) ... (PID: " + proc.Id + ")");
                return proc;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                try
                {
                    if (proc != null)
                        proc.Kill();
                }
                catch (Exception)
                {
                }
                return null;
            }
        }

        /// <summary>
        /// Runs launch, channel wait, and watcher start in that order; returns 0 on success and -1
        /// otherwise. The exit code is cleared before launch so the wait does not read a code left
        /// by an earlier agent.
        /// </summary>
        public int startAgent_ExchangeMode()
        {
            Process proc = null;
            try
            {
                UISettingCtrl.DSAgent_Exit_Code = 0;
                proc = startAgentProcess();

                if (proc == null) return -1;

                int ret = createRemoteChannel(proc.Id);

                // An agent that launched but never answered is killed, so a later start does not
                // find it still running in this session.
                if (ret != 0)
                {
                    proc.Kill();
                    proc = null;
                    return -1;
                }

                this.agent_ui_mode = 1;
                this.isWork = true;
                checkAgentThreadEvent.Reset();
                checkAgentThread = new Thread(checkAgentThreadFunc);
                checkAgentThread.Start();

                return ret;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                try
                {
                    if (proc != null)
                        proc.Kill();
                }
                catch (Exception)
                {
                }
                return -1;
            }
        }

        /// <summary>
        /// Same sequence as the exchange start, but uses the Adp launch and records UI mode 5.
        /// </summary>
        public int startAgent_AdpMode()
        {
            Process proc = null;
            try
            {
                UISettingCtrl.DSAgent_Exit_Code = 0;
                proc = startAgentProcess_Adp();

                if (proc == null) return -1;

                int ret = createRemoteChannel(proc.Id);

                if (ret != 0)
                {
                    proc.Kill();
                    proc = null;
                    return -1;
                }

                this.agent_ui_mode = 5;
                this.isWork = true;
                checkAgentThreadEvent.Reset();
                checkAgentThread = new Thread(checkAgentThreadFunc);
                checkAgentThread.Start();

                return ret;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                try
                {
                    if (proc != null)
                        proc.Kill();
                }
                catch (Exception)
                {
                }
                return -1;
            }
        }

        /// <summary>
        /// Launches with mode 0 and the caller's connection values, then records the caller's
        /// uiMode once the channel answers.
        /// </summary>
        public int startAgent_OnlineMode(string ip, int port, string account, int uiMode)
        {
            Process proc = null;
            try
            {
                UISettingCtrl.DSAgent_Exit_Code = 0;
                proc = startAgentProcess(0, uiMode, ip, port, account);

                if (proc == null) return -1;

                int ret = createRemoteChannel(proc.Id);

                if (ret != 0)
                {
                    proc.Kill();
                    proc = null;
                    return -1;
                }

                this.agent_ui_mode = uiMode;
                this.isWork = true;
                checkAgentThreadEvent.Reset();
                checkAgentThread = new Thread(checkAgentThreadFunc);
                checkAgentThread.Start();

                return ret;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                try
                {
                    if (proc != null)
                        proc.Kill();
                }
                catch (Exception)
                {
                }
                return -1;
            }
        }

        /// <summary>
        /// Launches with mode 5 and the quoted file name; otherwise the same sequence as the
        /// offline start.
        /// </summary>
        public int startAgent_OnlineLicense(string plfFilename,int uiMode)
        {
            Process proc = null;
            try
            {
                UISettingCtrl.DSAgent_Exit_Code = 0;
                proc = startAgentProcess(5, uiMode, plfFilename);

                if (proc == null) return -1;

                int ret = createRemoteChannel(proc.Id);

                if (ret != 0)
                {
                    proc.Kill();
                    proc = null;
                    return -1;
                }

                this.agent_ui_mode = uiMode;
                this.isWork = true;
                checkAgentThreadEvent.Reset();
                checkAgentThread = new Thread(checkAgentThreadFunc);
                checkAgentThread.Start();

                return ret;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                try
                {
                    if (proc != null)
                        proc.Kill();
                }
                catch (Exception)
                {
                }
                return -1;
            }
        }

        /// <summary>
        /// Launches with mode 2 and the quoted file name, then records the caller's uiMode once the
        /// channel answers.
        /// </summary>
        public int startAgent_OfflineMode(string plfFilename, int uiMode )
        {
            Process proc = null;
            try
            {
                UISettingCtrl.DSAgent_Exit_Code = 0;
                proc = startAgentProcess(2, uiMode, plfFilename );

                if (proc == null) return -1;

                int ret = createRemoteChannel(proc.Id);

                if (ret != 0)
                {
                    proc.Kill();
                    proc = null;
                    return -1;
                }

                this.agent_ui_mode = uiMode;
                this.isWork = true;
                checkAgentThreadEvent.Reset();
                checkAgentThread = new Thread(checkAgentThreadFunc);
                checkAgentThread.Start();

                return ret;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                try
                {
                    if (proc != null)
                        proc.Kill();
                }
                catch (Exception)
                {
                }
                return -1;
            }
        }

        /// <summary>
        /// Returns 0 once the agent is stopped or was not running, and -1 only when the stop
        /// request failed and the started agent did not end in time. isWork is cleared before the
        /// stop request, so the watcher's wake-up when the agent exits does not close the client.
        /// </summary>
        public int stopAgent()
        {
            UIDebugConfig.resetDebugConfigAtDSAgentClose();
            this.isWork = false;
            checkAgentThreadEvent.Set();
            // The remote stop is sent only while the agent's session mutex check reports it
            // running; otherwise the method goes straight to the watcher cleanup.
            if (this.checkDSAgent())
            {
                try
                {
                    DSAgentInterface agentIface = getRemoteObj();
                    if((object)agentIface != null)
                    {
                        agentIface.stopDSAgent();
                        closeRemoteChannel();
                    }

                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                    // The agent ends inside the stop request, which then fails with its connection
                    // closed. The next agent listens on the same remote port, so the agent started
                    // here is waited for until its process has ended. One that doesn't end in time
                    // keeps the watcher reference and no join happens; isWork is already false, so
                    // a later agent exit will not close the client.
                    if (startedAgent == null || !startedAgent.WaitForExit(ConfigListCtrl.getInstance().WaitForDSAgentStartTimeout))
                        return -1;
                }
            }

            // Join has no timeout, so it blocks until the watcher's mutex wait returns, which
            // happens once the agent has ended.
            if (checkAgentThread != null)
            {
                try
                {
                    if (isWaiting)
                        checkAgentThread.Join();
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                }
                checkAgentThread = null;
            }
            return 0;
        }

        /// <summary>
        /// Kills every agent process in this session that passes Global's file version check, not
        /// only the one started here. It does not join the watcher or clear checkAgentThread.
        /// </summary>
        public void killAgent()
        {
            this.isWork = false;
            checkAgentThreadEvent.Set();
            // Processes are matched by name, then filtered by session id and file version, so
            // agents of other sessions or other builds are left running.
            Process [] pArray = Process.GetProcessesByName(Global.DSAgentName);
            foreach (Process p in pArray)
            {
                try
                {
                    if (p.SessionId == SessionMutexUtil.sid && Global.checkCysatoFileVersionInfo(p))
                    {
                        p.Kill();
                    }
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                }
            }
        }

        /// <summary>
        /// Returns the first process with the agent's name whose session id matches and which
        /// passes the file version check; any further matches are ignored, and null means none was
        /// found.
        /// </summary>
        public Process findDSAgent()
        {
            // 找到對的 DSAgent
            Process[] pArray = Process.GetProcessesByName(Global.DSAgentName);
            foreach (Process p in pArray)
            {
                if (p.SessionId == SessionMutexUtil.sid && Global.checkCysatoFileVersionInfo(p))
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// The agent counts as running when SessionMutexUtil's session mutex check for the agent
        /// executable and this session id succeeds.
        /// </summary>
        public bool checkDSAgent()
        {
            return SessionMutexUtil.getInstance().checkProcessSessionMutex(Global.DSAgentExe, SessionMutexUtil.sid);
        }

        /// <summary>
        /// Runs on the watcher thread started after each successful start or connect. It blocks in
        /// the session mutex wait for the agent executable, and isWaiting marks that span for
        /// stopAgent.
        /// </summary>
        public void checkAgentThreadFunc()
        {
            isWaiting = true;
            SessionMutexUtil.getInstance().waitforProcessSessionMutex(Global.DSAgentExe, SessionMutexUtil.sid, -1);
            isWaiting = false;
            // isWork still true here means neither stopAgent nor killAgent ran before the agent
            // ended, so the exit is logged as abnormal and the client exits.
            if (this.isWork)
            {
                Logger.getInstance().logMsg("[DSUI] 偵測到 DSAgent 異常結束, 自動結束.");
                GUICtrl.getInstance().menuExit(false, true);
            }
        }

    }
}
