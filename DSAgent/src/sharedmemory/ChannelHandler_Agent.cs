/*
 * Reads a 4-byte command code from the start of the server shared memory and hands it to the
 * matching command object; on close, it also exits any attached policy process.
 */
using System;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.socket.command;

namespace DSAgent.com.lanmeno.dsclient.sharedmemory
{
    public class ChannelHandler_Agent : ChannelHandler, IHandler
    {
        /// <summary>
        /// Stays null until setPolicyProcess is called; closeHandler then skips the policy exit.
        /// </summary>
        private PolicyProcess policyProcess;

        public ChannelHandler_Agent(SharedMemMgr mgr, int cid)
            : base(mgr, cid)
        {
        }
        public PolicyProcess getPolicyProcess()
        {
            return this.policyProcess;
        }
        public void setPolicyProcess(PolicyProcess pp)
        {
            this.policyProcess = pp;
        }
        public override void closeHandler()
        {
            // Base cleanup runs before the policy exit.
            base.closeHandler();
            if (this.policyProcess != null)
            {
                DebugConsole.debug(ConsoleColor.Red, "[ChannelHandler] 白名單行程 [" + this.policyProcess.processName + "/" + this.policyProcess.pid + "] 連結結束.");
                PolicyMgr.getInstance().exitPolicyProcess(this.policyProcess);
            }
        }
        public override void handle_SM_Server()
        {
            byte[] _buf4 = new byte[4];
            this.channelContext.sm_Server.get_Mem(0, _buf4);
            // BitConverter reads in the machine's byte order, so the writer must use the same
            // order.
            int _cmd = BitConverter.ToInt32(_buf4, 0);

            if (AgentDebugConfig.socket_Debug == 1)
            {
                this.smMgr.debug("[ChannelHandler_Agent] ({0}) got the command({1})", this.channelContext.channelID , _cmd);
            }

            // Offset 4 points the command at the payload just after the code.
            BaseCommand.factoryCMD(_cmd).doMemRequest(this, this.channelContext.sm_Server, 4);
        }
    }
}
