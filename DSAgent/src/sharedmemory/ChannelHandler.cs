/*
 * Runs one shared-memory channel as a server on its own thread. The constructor builds a
 * ChannelContext for the channel id, and initChannelHandler must return 0 before startHandler
 * launches run_Handler. The loop waits up to one second for the server event. It passes each
 * signalled request to handle_SM_Server and then acknowledges it through completed_SM_Server;
 * subclasses override these two to give the channel its protocol. isWork is shared between the
 * caller's thread and the worker: stopHandler clears it so the loop ends on its next pass, while
 * closeHandler unregisters the handler, stops it and closes the context.
 */
using System;
using System.Threading;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent.com.lanmeno.dsclient.sharedmemory
{
    public class ChannelHandler
    {
        public SharedMemMgr smMgr;
        public ChannelContext channelContext;

        private Thread handleThread;
        /// <summary>
        /// Set by startHandler and cleared by stopHandler; run_Handler reads it on every pass, so a
        /// stop takes effect only after the current wait of up to 1000 ms returns.
        /// </summary>
        private bool isWork;

        public ChannelHandler(SharedMemMgr mgr, int cid)
        {
            smMgr = mgr;
            channelContext = new ChannelContext(smMgr, smMgr.sharedContext, cid);
        }

        /// <summary>
        /// Returns 0 on success, otherwise the nonzero code from initChannelContext unchanged;
        /// startHandler should only follow a 0.
        /// </summary>
        public int initChannelHandler()
        {
            int ret = channelContext.initChannelContext();
            if (ret != 0)
            {
                return ret;
            }
            return 0;
        }

        /// <summary>
        /// A failure to unregister from SharedMemMgr is only logged, so the context is still closed
        /// afterwards. Clearing isWork through stopHandler before closeChannelContext does not wait
        /// for the worker thread to leave its loop.
        /// </summary>
        public virtual void closeHandler()
        {
            try
            {
                smMgr.removeChannelHandler(this);
            }
            catch (Exception e)
            {
                smMgr.log(e);
            }
            if (isWork)
            {
                stopHandler();
            }
            channelContext.closeChannelContext();
        }

        public void startHandler()
        {
            isWork = true;
            // Each call creates a new worker thread; the Thread object is kept in handleThread but
            // is not joined in this class.
            handleThread = new Thread(this.run_Handler);
            handleThread.Start();
        }

        public void stopHandler()
        {
            isWork = false;
        }

        public void run_Handler()
        {
            while (isWork)
            {
                //Wait Client
                try
                {
                    int waitResult = channelContext.waitfor_Event_Server(1000);
                    // A result of 258 carries no request. The loop only checks that the client
                    // event is still valid, leaving when it is not and otherwise waiting again.
                    if (waitResult == 258)
                    {
                        if (channelContext.check_Event_Client() == false)
                        {
                            if (AgentDebugConfig.socket_Debug == AgentDefine.Debug_On)
                            {
                                smMgr.debug("[ChannelHandler] ({0}) check_Event_Client failed. (maybe client had exited.)", channelContext.channelID);
                            }
                            break;
                        }
                        continue;
                    }

                    // Checked on every result other than 258, before the request is handled. A
                    // request signalled while the client state is 2 is therefore dropped and the
                    // loop ends.
                    if ( channelContext.sm_Channel_Info.Mem_Client_State == 2 )
                    {
                        if (AgentDebugConfig.socket_Debug == AgentDefine.Debug_On)
                        {
                            smMgr.debug("[ChannelHandler] ({0}) client had closed the ChannelContext.", channelContext.channelID);
                        }
                        break;
                    }

                    // Only a result of 0 is processed; any other value falls through and the loop
                    // waits again.
                    if (waitResult == 0)
                    {
                        try
                        {
                            // Errors from the handler are logged, but the acknowledgement below is
                            // still sent, so the client is not left waiting on a failed request.
                            handle_SM_Server();
                        }
                        catch (Exception e)
                        {
                            smMgr.log(e);
                        }
                        // A nonzero return from the acknowledgement ends the loop.
                        if (completed_SM_Server() != 0)
                        {
                            if (AgentDebugConfig.socket_Debug == AgentDefine.Debug_On)
                            {
                                smMgr.debug("[ChannelHandler] ({0}) trigger Event_Server_Ack failed. (maybe client had exited.)", channelContext.channelID);
                            }
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the wait or the state checks are logged, and the loop
                    // continues while isWork holds.
                    smMgr.log(e);
                }
            }
            // If isWork is still true, the loop left through a break rather than through
            // stopHandler, so the worker closes the handler itself.
            if (isWork)
            {
                closeHandler();
            }
            if (AgentDebugConfig.socket_Debug == AgentDefine.Debug_On)
            {
                smMgr.debug("[ChannelHandler] ({0}) run_Handler is End.", channelContext.channelID);
            }
        }

        /// <summary>
        /// Default behaviour: reads the first 4 bytes of server memory as an Int32 command, logs it
        /// and writes the same bytes back, leaving the buffer unchanged.
        /// </summary>
        public virtual void handle_SM_Server()
        {
            byte[] cmd = new byte[4];

            channelContext.sm_Server.get_Mem(0, cmd);
            int iRet = BitConverter.ToInt32(cmd, 0);

            if (AgentDebugConfig.socket_Debug == AgentDefine.Debug_On)
            {
                smMgr.debug("[ChannelHandler] ({0}) got the command({1})", channelContext.channelID, iRet);
            }

            channelContext.sm_Server.set_Mem(0, cmd);
        }

        /// <summary>
        /// Signals the server ack event; run_Handler treats a nonzero return as the end of the
        /// channel.
        /// </summary>
        public virtual int completed_SM_Server()
        {
            return channelContext.trigget_Event_Server_Ack();
        }
    }
}
