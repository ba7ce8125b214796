using System;
using System.Collections.Generic;
using System.Threading;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.socket.command;
using DSShared.com.lanmeno.dsclient.sessionfile;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.sharedmemory
{
    /// <summary>
    /// The shared-memory transport's channels to the hooked processes, each a command handler
    /// (ChannelHandler_Agent). The manager waits on its shared context's connect event and serves
    /// every channel a client asks for there.
    /// </summary>
    public class SharedMemMgr
    {
        public List<IHandler> channelHandlers = new List<IHandler>();
        public SharedContext sharedContext;

        private Thread thread;
        private bool isWork;

        public void startServer()
        {
            sharedContext = new SharedContext(SessionMutexUtil.sid);
            if (sharedContext.initSharedContext() != 0)
            {
                Logger.getInstance().logMsg("[SharedMemMgr] 無法建立共用記憶體 (" + sharedContext.prefix + "), 不提供共用記憶體連線.");
                sharedContext.Dispose();
                sharedContext = null;
                return;
            }
            isWork = true;
            thread = new Thread(new ThreadStart(run));
            thread.IsBackground = true;
            thread.Start();
        }

        public void stopServer()
        {
            isWork = false;
            if (sharedContext != null && sharedContext.connectEvent != null)
            {
                sharedContext.connectEvent.Set();
            }
            List<IHandler> handlers;
            lock (channelHandlers)
            {
                handlers = new List<IHandler>(channelHandlers);
            }
            foreach (IHandler h in handlers)
            {
                (h as ChannelHandler).stopHandler();
            }
        }

        protected void run()
        {
            while (isWork)
            {
                sharedContext.connectEvent.WaitOne(1000, false);
                if (!isWork)
                {
                    break;
                }
                foreach (int cid in sharedContext.takeRequests())
                {
                    try
                    {
                        ChannelHandler_Agent handler = new ChannelHandler_Agent(this, cid);
                        if (handler.initChannelHandler() != 0)
                        {
                            handler.channelContext.closeChannelContext();
                            debug("[SharedMemMgr] ({0}) 無法開啟 channel.", cid);
                            continue;
                        }
                        lock (channelHandlers)
                        {
                            channelHandlers.Add(handler);
                        }
                        handler.startHandler();
                    }
                    catch (Exception e)
                    {
                        log(e);
                    }
                }
            }
            sharedContext.Dispose();
            sharedContext = null;
        }

        public void removeChannelHandler(ChannelHandler handler)
        {
            lock (channelHandlers)
            {
                channelHandlers.Remove(handler as IHandler);
            }
        }

        public void log(Exception e)
        {
            Logger.getInstance().logException(e);
        }

        public void debug(String format, params Object[] args)
        {
            DebugConsole.debug(DebugConsole.socketColor, format, args);
        }
    }
}
