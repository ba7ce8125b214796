/*
 * A background loop polls the server for events every CheckNetworkAliveInterval. It turns each
 * event into a ServerEvent queued on the ServerEventCtrl, and now and then starts a settings
 * resync. startMonitor resets the wait handle and starts run on a new thread. stopMonitor clears
 * isWork and sets the handle, so a waiting run wakes at once and leaves. The resync interval is a
 * random number of polling cycles, drawn again after each check. An exception in one cycle is
 * logged, and the loop goes on.
 */
using System;

using DSUI.com.lanmeno.dsclient.ui.command;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.mode.online;
using DSShared.com.lanmeno.dsclient.property.config;
using System.Threading;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server
{
	public class GetServerEventThread
	{
		private ServerEventCtrl seCtrl;
		private bool isWork = false;
		/// <summary>
		/// Used only as a sleep that can be cut short: stopMonitor sets it and startMonitor resets
		/// it.
		/// </summary>
		private ManualResetEvent monitorServerEvent = new ManualResetEvent(false);

		public GetServerEventThread(ServerEventCtrl ctrl)
		{
			this.seCtrl = ctrl;
		}

		public void startMonitor()
		{
			monitorServerEvent.Reset();
			isWork = true;
			GUICtrl.getInstance().newThread(new ThreadStart(run)).Start();
		}

		public void stopMonitor()
		{
			this.isWork = false;
			monitorServerEvent.Set();
		}

        public void run()
        {
            int checkNetworkAliveTime = ConfigListCtrl.getInstance().CheckNetworkAliveInterval;
            int min = ConfigListCtrl.getInstance().PolicyCheckMinTimes;
            int max = ConfigListCtrl.getInstance().PolicyCheckMaxTimes;
            // Seeding from a new GUID's hash gives each run its own sequence rather than one taken
            // from the clock.
            System.Random rang = new Random(Guid.NewGuid().GetHashCode());
            // Next's upper bound is exclusive. Example: min 10, max 20 and a 1000 ms interval give
            // a resync check after 10 to 19 cycles, about 10 to 19 seconds.
            int autoSyncPolicyTime = rang.Next(min, max);
            int count = 0;
            while (isWork)
            {
                // Returns early when stopMonitor sets the event; the isWork check that follows
                // exits without one more poll.
                monitorServerEvent.WaitOne(checkNetworkAliveTime);
                if (!isWork)
                {
                    // 終止循環. 
                    break;
                }
                try
                {
                    // count 每次+1 每次等待 checkNetworkAliveTime (一個檢查週期)， count == autoSyncPolicyTime 發出同步更新通知到 UI & Agent
                    count++;
                    // Wraps to 1 before count could overflow.
                    if (count == int.MaxValue)
                    {
                        count = 1;
                    }
                    // 檢查 Server Event
                    ClientStub_CSharp.DSEvent[] svrEventAry = NetCtrl.getInstance().getServerEvent();
                    // A null or empty result is skipped. Event types the factory cannot map are
                    // logged and dropped, not queued.
                    if (svrEventAry != null && svrEventAry.Length > 0)
                    {
                        foreach (ClientStub_CSharp.DSEvent de in svrEventAry)
                        {
                            GUICtrl.getInstance().agent_Debug(
                                "[DSUI] 收到 DSEvent(Type:" + de.Type + ").");
                            ServerEvent se = seCtrl.factoryEventByDSEventInfo(de);
                            if (se != null)
                            {
                                seCtrl.putEventToQueue(se);
                            }
                            else
                            {
                                GUICtrl.getInstance().agent_Debug(
                                    "[DSUI] 無法產生相對應該 ServerEvent. (DSEvent-Type:" + de.Type + ").");
                                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg(
                                    "[DSUI] 無法產生相對應該 ServerEvent. (DSEvent-Type:" + de.Type + ").");
                            }
                        }
                    }

                    //檢查是否需要自動更新
                    if (UIDebugConfig.flag_AutoSyncPolicy == 1 && count >= autoSyncPolicyTime)
                    {
                        // When the check runs, the count is reset and a new interval is drawn,
                        // whether or not a resync follows. With the flag off, count only grows
                        // until it wraps.
                        count = 0;
                        autoSyncPolicyTime = rang.Next(min, max);
                        long serverTimeStamp = GUICtrl.getInstance().uiSettingCtrl.Server_Sync_Time_Stamp;
                        long uiTimeStamp = GUICtrl.getInstance().uiSettingCtrl.UI_Sync_Time_Stamp;
                        long agentTimeStamp = GUICtrl.getInstance().uiSettingCtrl.Agent_Sync_Time_Stamp;
                        // A resync is needed if the server stamp is newer than either the UI stamp
                        // or the agent stamp. Example: server 300, UI 300 and agent 200 trigger
                        // it. The stamps are logged as DateTime ticks.
                        if (serverTimeStamp > uiTimeStamp || serverTimeStamp > agentTimeStamp)
                        {
                            DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg(
                                "[DSUI] 收到 DLP Server 要求同步 SessionData. (serverTS:" + new DateTime(serverTimeStamp) +
                                                                                ")(uiTS:" + new DateTime(uiTimeStamp) +
                                                                                ")(agentTS:" + new DateTime(agentTimeStamp) +
                                                                                ")");
                            GUICtrl.getInstance().agent_Debug(
                                "[DSUI] 收到 DLP Server 要求同步 SessionData. (serverTS:" + new DateTime(serverTimeStamp) +
                                                                                ")(uiTS:" + new DateTime(uiTimeStamp) +
                                                                                ")(agentTS:" + new DateTime(agentTimeStamp) +
                                                                                ")");
                            DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[GetServerEventThread] - wait(Global_Lock_SettingChange) - GUICtrl.getInstance().modeCtrl.settingChange()");
                            // Holding Global_Lock_SettingChange serialises this settingChange with
                            // other holders of the lock; modeCtrl is checked for null inside the
                            // lock.
                            lock (GUICtrl.Global_Lock_SettingChange)
                            {
                                DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[GetServerEventThread] check GUICtrl.getInstance().modeCtrl");
                                if (GUICtrl.getInstance().modeCtrl != null)
                                {
                                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[GetServerEventThread] GUICtrl.getInstance().modeCtrl.settingChange()");
                                    GUICtrl.getInstance().modeCtrl.settingChange();
                                }
                                else
                                {
                                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logMsg("[GetServerEventThread] check GUICtrl.getInstance().modeCtrl is null.");
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged, and polling goes on in the next cycle.
                    DSShared.com.lanmeno.dsclient.util.Logger.getInstance().logException(ex);
                }
            }
        }
	}
}
