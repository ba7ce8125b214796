/*
 * Reports the agent's current debug and load switches from AgentDebugConfig as a packed block of
 * 15 ints. handleCommand takes no input and copies the static settings into DebugSettingRetData.
 * The socket, byte-array and shared-memory entry points each serialize that same snapshot. Because
 * the reply is a fixed 60-byte layout, the struct's field order is the wire format and must match
 * the reader on the other side.
 */
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;
using DSAgent.com.lanmeno.dsclient.socket;
using System.IO;
using System.Runtime.InteropServices;

namespace DSAgent.com.lanmeno.dsclient.socket.command
{
    public class DebugSettingCommand : BaseCommand
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DebugSettingRetData
        {
            /// <summary>
            /// Field order defines byte offsets in the 60-byte reply, at 4 bytes each with no
            /// padding because of Pack = 1. Reordering or inserting a field shifts every later
            /// value for the receiver.
            /// </summary>
            public int dllLoadFlag;
            public int socketDebug;
            public int disableMenuCheck;
            public int enableGlobalHook;
            public int isLoadDSCore;
            public int isLoadDSComTool;
            public int isLoadDSHook;
            public int hook_debug_trigger;
            public int hook_debug_clipboard;
            public int hook_debug_notify;
            public int plugin_debug;
            public int watermark_debug;
            public int ps_debug;
            public int vault_load_DSWndHook;
            public int vault_load_VExplorerHook;
        }


        protected DebugSettingRetData handleCommand()
        {
            DebugSettingRetData ret = new DebugSettingRetData();
            ret.dllLoadFlag = AgentDebugConfig.flag_DllLoadFlag;
            // The reported value comes from hook_SocketDebug, a separate setting from
            // socket_Debug, which gates this class's own logging.
            ret.socketDebug = AgentDebugConfig.hook_SocketDebug;
            ret.disableMenuCheck = AgentDebugConfig.hook_DisableMenuCheck;
            ret.enableGlobalHook = AgentDebugConfig.flag_EnableGlobalHook;
            ret.isLoadDSCore = AgentDebugConfig.load_LoadDSCore;
            ret.isLoadDSComTool = AgentDebugConfig.load_LoadDSComTool;
            ret.isLoadDSHook = AgentDebugConfig.load_LoadDSHook;
            ret.hook_debug_trigger = AgentDebugConfig.hook_debug_trigger;
            ret.hook_debug_clipboard = AgentDebugConfig.hook_debug_clipboard;
            ret.hook_debug_notify = AgentDebugConfig.hook_debug_notify;
            ret.plugin_debug = AgentDebugConfig.plugin_Debug;
            ret.watermark_debug = AgentDebugConfig.watermark_Debug;
            ret.ps_debug = AgentDebugConfig.ps_Debug;
            ret.vault_load_DSWndHook = AgentDebugConfig.vault_Load_DSWndHook;
            ret.vault_load_VExplorerHook = AgentDebugConfig.vault_Load_VExplorerHook;
            return ret;
        }

        public override void doCommand(SocketHandler handler, BinaryReader reader, BinaryWriter writer)
        {
            // Nothing is read from reader; the reply is written straight away.
            if (AgentDebugConfig.socket_Debug == 1)
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [DebugSettingCommand] doCommand.");
            byte[] buffer = handler.Struct2Bytes<DebugSettingRetData>(handleCommand());
            writer.Write(buffer);
        }

        public override int getRequestBuffSize()
        {
            // Equals the 60-byte size of DebugSettingRetData (15 ints).
            return 60;
        }

        public override byte[] doRequest(IHandler handler, byte[] req_buff)
        {
            if (AgentDebugConfig.socket_Debug == 1)
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [DebugSettingCommand] doCommand.");
            PaketBaseHead head = Bytes2Struct<PaketBaseHead>(req_buff);
            return Struct2Bytes<DebugSettingRetData>(handleCommand());
        }

        public override void doMemRequest(IHandler handler, SharedMem sm, int mem_index)
        {
            if (AgentDebugConfig.socket_Debug == 1)
                DebugConsole.debug(DebugConsole.socketColor, "[Mem] [DebugSettingCommand] doCommand.");
            PaketBaseHead head = sm.Pointer2Struct<PaketBaseHead>(mem_index);
            // The request is read at mem_index, but the reply is written at offset 0.
            sm.Struct2Pointer<DebugSettingRetData>(handleCommand(), 0);
        }
    }
}
