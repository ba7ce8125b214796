/*
 * Answers an agent-info query with the current process id and session id, the client and UI modes
 * from AgentMgr, and the agent version string as UTF-16 bytes. createPaketTail builds a zeroed
 * reply with its 64-byte version buffer already allocated, handleCommand fills it in, and the
 * three transport entry points serialize the result. The reply is 84 bytes: four ints, the 64-byte
 * version array and its byte length.
 */
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;
using DSAgent.com.lanmeno.dsclient.socket;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace DSAgent.com.lanmeno.dsclient.socket.command
{
    public class GetAgentInfoCommand : BaseCommand
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GetAgentInfoCommand_Tail
        {
            public int pid;
            public int sid;
            public int clientMode;
            public int uiMode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] agentVersion;
            public int agentVersionLen;
        };

        protected GetAgentInfoCommand_Tail createPaketTail()
        {
            GetAgentInfoCommand_Tail tail = new GetAgentInfoCommand_Tail();
            tail.pid = 0;
            tail.sid = 0;
            tail.clientMode = 0;
            tail.uiMode = 0;
            // The array is allocated at exactly 64 bytes because ByValArray marshaling requires an
            // embedded array of SizeConst elements when the struct is converted to bytes.
            tail.agentVersion = new byte[64];
            Array.Clear(tail.agentVersion, 0, 64);
            tail.agentVersionLen = 0;
            return tail;
        }

        protected GetAgentInfoCommand_Tail handleCommand()
        {
            GetAgentInfoCommand_Tail tail = createPaketTail();
            Process proc = Process.GetCurrentProcess();
            tail.pid = proc.Id;
            tail.sid = proc.SessionId;
            tail.clientMode = AgentMgr.getInstance().getClientMode();
            tail.uiMode = AgentMgr.getInstance().getUIMode();
            byte[] verBuffer = Encoding.Unicode.GetBytes(AgentMgr.getInstance().dsSettingCtrl.init_AgentVersion);
            // The version takes 2 bytes per character, so a 12-character version fills 24 of the
            // 64 bytes; the buffer has room for at most 32 characters.
            Array.Copy(verBuffer, 0, tail.agentVersion, 0, verBuffer.Length);
            // This is a byte count, not a character count; the receiver needs it because the rest
            // of the buffer is zeros.
            tail.agentVersionLen = verBuffer.Length;

            return tail;
        }

        public override int getRequestBuffSize()
        {
            // The reply does not depend on anything in this 4-byte request.
            return 4;
        }

        public override void doCommand(SocketHandler handler, BinaryReader reader, BinaryWriter writer)
        {
            if (AgentDebugConfig.socket_Debug == 1)
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [GetAgentInfoCommand] doCommand.");

            byte[] buffer = handler.Struct2Bytes<GetAgentInfoCommand_Tail>(handleCommand());
            writer.Write(buffer);
        }

        public override byte[] doRequest(IHandler handler, byte[] req_buff)
        {
            if (AgentDebugConfig.socket_Debug == 1)
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [GetAgentInfoCommand] doCommand.");
            return Struct2Bytes<GetAgentInfoCommand_Tail>(handleCommand());
        }

        public override void doMemRequest(IHandler handler, SharedMem sm, int mem_index)
        {
            if (AgentDebugConfig.socket_Debug == 1)
                DebugConsole.debug(DebugConsole.socketColor, "[Mem] [GetAgentInfoCommand] doCommand.");
            PaketBaseHead head = sm.Pointer2Struct<PaketBaseHead>(mem_index);
            sm.Struct2Pointer<GetAgentInfoCommand_Tail>(handleCommand(), 0);
        }
    }
}
