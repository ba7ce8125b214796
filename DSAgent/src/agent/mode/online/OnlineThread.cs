using System;
using System.Threading;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property.config;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.mode.online
{
    /// <summary>
    /// Watches the connection to the server: a keep-alive (with events) on every
    /// checkNetworkAliveDuration; when it fails the other configured servers are tried, and when
    /// none answers the agent goes offline (connectionBorken) until a server answers again
    /// (reconnectionSuccess) or the allowed offline time runs out. Times are in milliseconds.
    /// </summary>
    public class OnlineThread
    {
        public const int State_Init = 0;
        public const int State_Online = 1;
        public const int State_Online_Slave = 2;
        public const int State_Reconnect = 3;
        public const int State_Broken = 4;

        protected OnlineAM onlineAM;

        public int checkNetworkAliveDuration = 30000;
        public int checkNetworkState = State_Init;

        /// <summary>When the connection broke (ms, DateTime ticks / 10000).</summary>
        public long currentTime;
        /// <summary>The last check while broken.</summary>
        public long nowTime;
        /// <summary>When the allowed offline time ends.</summary>
        public long expireTime;
        /// <summary>How long the connection has been broken.</summary>
        public long countTime;

        protected bool isWork = true;
        protected AutoResetEvent retryEvent = new AutoResetEvent(false);

        public OnlineThread(OnlineAM am)
        {
            this.onlineAM = am;
            this.checkNetworkAliveDuration = ConfigListCtrl.getInstance().CheckNetworkAliveInterval;
        }

        public static long nowMillis()
        {
            return DateTime.Now.Ticks / 10000;
        }

        public String getCheckNetworkStateString()
        {
            switch (checkNetworkState)
            {
                case State_Init: return "初始化";
                case State_Online: return "連線中 (Master)";
                case State_Online_Slave: return "連線中 (Slave)";
                case State_Reconnect: return "重新連線中";
                case State_Broken: return "斷線中";
                default: return "未知(" + checkNetworkState + ")";
            }
        }

        /// <summary>Cuts the current wait short so the connection is checked at once.</summary>
        public void retryConnection()
        {
            retryEvent.Set();
        }

        public void stopThread()
        {
            isWork = false;
            retryEvent.Set();
        }

        protected void setOnlineState()
        {
            checkNetworkState = onlineAM.isSlaveServer ? State_Online_Slave : State_Online;
        }

        /// <summary>
        /// Called on every round while online, after a successful keep-alive.
        /// </summary>
        protected virtual void onlineRound()
        {
        }

        public void checkNetworkAlive()
        {
            setOnlineState();
            while (isWork)
            {
                try
                {
                    retryEvent.WaitOne(checkNetworkAliveDuration);
                    if (!isWork)
                    {
                        break;
                    }
                    if (checkNetworkState != State_Broken)
                    {
                        checkOnline();
                    }
                    else
                    {
                        checkBroken();
                    }
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                    DebugConsole.writeException(e);
                }
            }
        }

        protected void checkOnline()
        {
            if (onlineAM.checkIsAliveWithEvent())
            {
                setOnlineState();
                onlineRound();
                return;
            }

            // The server in use does not answer: another configured server may.
            checkNetworkState = State_Reconnect;
            if (onlineAM.tryConnectDS() && onlineAM.checkIsAliveWithEvent())
            {
                setOnlineState();
                return;
            }

            currentTime = nowMillis();
            nowTime = currentTime;
            expireTime = currentTime + onlineAM.sessionMgr.disconnectionDuration;
            countTime = 0;
            checkNetworkState = State_Broken;
            Logger.getInstance().logMsg("[OnlineThread] 與 D-Security Server 斷線.");
            DebugConsole.debug("[OnlineThread] 與 D-Security Server 斷線.");
            onlineAM.connectionBorken();
        }

        protected void checkBroken()
        {
            nowTime = nowMillis();
            countTime = nowTime - currentTime;
            onlineAM.onlineThreadUpdateCountTime();

            if (nowTime > expireTime)
            {
                onlineAM.connectionBorkernTimeoutAction();
                isWork = false;
                return;
            }

            if (onlineAM.tryConnectDS() && onlineAM.tryRegetSessionData())
            {
                setOnlineState();
                Logger.getInstance().logMsg("[OnlineThread] 重新連線至 D-Security Server.");
                DebugConsole.debug("[OnlineThread] 重新連線至 D-Security Server.");
                onlineAM.reconnectionSuccess();
            }
        }
    }

    /// <summary>
    /// While the agent works through a slave server, every round also tries the master and goes
    /// back to it as soon as it answers.
    /// </summary>
    public class OnlineThread_AutoChangeToMaster : OnlineThread
    {
        public OnlineThread_AutoChangeToMaster(OnlineAM am)
            : base(am)
        {
        }

        protected override void onlineRound()
        {
            if (onlineAM.isSlaveServer && onlineAM.tryConnectMasterDS())
            {
                setOnlineState();
            }
        }
    }
}
