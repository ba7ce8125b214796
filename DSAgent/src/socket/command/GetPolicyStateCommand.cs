/*
 * Reports four policy flags from AgentMgr's policyMgr as a 16-byte block of ints, using 1 for true
 * and 0 for false. handleCommand queries the policy manager on every call, so the reply reflects
 * the state at the moment of the request. The socket, byte-array and shared-memory entry points
 * all send the same block.
 */
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;
using DSAgent.com.lanmeno.dsclient.socket;
using System.IO;
using System.Runtime.InteropServices;

namespace DSAgent.com.lanmeno.dsclient.socket.command
{
    public class GetPolicyStateCommand : BaseCommand
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GetPolicyStateCommand_Tail
        {
            public int canUseSnapShot;
            public int canUseAltSnapShot;
            public int havePolicyProcessRun;
            public int haveDisplayWatermarkProcess;
        };

        protected GetPolicyStateCommand_Tail handleCommand()
        {
            GetPolicyStateCommand_Tail tail = new GetPolicyStateCommand_Tail();
            // Each bool becomes 1 or 0 so the receiver reads plain 4-byte ints. The order of these
            // assignments does not matter, but the struct's field order fixes each flag's offset.
            tail.canUseSnapShot = AgentMgr.getInstance().policyMgr.canUseSnapShot(false, null) ? 1 : 0;
            tail.canUseAltSnapShot = AgentMgr.getInstance().policyMgr.canUserAltSnapShot(null) ? 1 : 0;
            tail.havePolicyProcessRun = AgentMgr.getInstance().policyMgr.havePolicyProcessRun() ? 1 : 0;
            tail.haveDisplayWatermarkProcess = AgentMgr.getInstance().policyMgr.haveDisplayWatermarkProcess() ? 1 : 0;
            return tail;
        }

        public override void doCommand(SocketHandler handler, BinaryReader reader, BinaryWriter writer)
        {
            if (AgentDebugConfig.socket_Debug == 1)
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [GetPolicyStateCommand] doCommand.");

            byte[] buffer = handler.Struct2Bytes<GetPolicyStateCommand_Tail>(handleCommand());
            writer.Write(buffer);
        }

        public override int getRequestBuffSize()
        {
            // The reply is built without reading anything from this 4-byte request.
            return 4;
        }

        public override byte[] doRequest(IHandler handler, byte[] req_buff)
        {
            if (AgentDebugConfig.socket_Debug == 1)
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [GetPolicyStateCommand] doCommand.");
            PaketBaseHead head = Bytes2Struct<PaketBaseHead>(req_buff);
            return Struct2Bytes<GetPolicyStateCommand_Tail>(handleCommand());
        }

        public override void doMemRequest(IHandler handler, SharedMem sm, int mem_index)
        {
            if (AgentDebugConfig.socket_Debug == 1)
                DebugConsole.debug(DebugConsole.socketColor, "[Mem] [GetPolicyStateCommand] doCommand.");
            PaketBaseHead head = sm.Pointer2Struct<PaketBaseHead>(mem_index);
            // The request is read at mem_index, but the reply is written at offset 0.
            sm.Struct2Pointer<GetPolicyStateCommand_Tail>(handleCommand(), 0);
        }
    }
}
