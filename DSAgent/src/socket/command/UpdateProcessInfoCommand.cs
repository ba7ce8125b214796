/*
 * Updates the handler's policy process with access state and a file-based watermark sent by a
 * client, over the socket stream, a pipe buffer or shared memory. Each path unpacks the same
 * 2360-byte PaketHead and calls handleCommand. That method builds a WatermarkInfo only when
 * watermark text is present, then hands acl, token, security level, file name and the watermark to
 * the policy process. This class has its own PaketTail, and the socket path writes that reply
 * back; its retCode is always 0.
 */
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;
using DSAgent.com.lanmeno.dsclient.socket;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.socket.command
{
    public class UpdateProcessInfoCommand : BaseCommand
    {

        /// <summary>
        /// Packed field sum: 3 ints (12), filename 1024, strLen plus four style ints (20), FontName
        /// 256, four more ints (16), Text 1024, and TextStrLen plus VAlign (8), for 2360 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketHead
        {
            public int acl;
            public int token;
            public int securityLevel;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] filename;
            /// <summary>
            /// Byte count of the UTF-16 file name; FontNameStrLen and TextStrLen follow the same
            /// rule.
            /// </summary>
            public int strLen;
            public int Angle;
            public int ColorB;
            public int ColorG;
            /// <summary>
            /// Stored in B, G, R order here, but handleCommand passes them to WatermarkInfo as R,
            /// G, B.
            /// </summary>
            public int ColorR;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] FontName;
            public int FontNameStrLen;
            public int FontSize;
            public int HAlign;
            public int Opacity;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] Text;
            public int TextStrLen;
            public int VAlign;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PaketTail
        {
            public int retCode;
        }

        protected PaketTail handleCommand(IHandler handler, PaketHead head, Encoding encode)
        {
            ClientStub_CSharp.WatermarkInfo file_base_WmInfo = null;

            // A TextStrLen of 0 means no watermark, and setFileBaseWmInfo then receives null.
            if (head.TextStrLen != 0)
            {
                file_base_WmInfo = new ClientStub_CSharp.WatermarkInfo(encode.GetString(head.FontName, 0, head.FontNameStrLen),
           head.FontSize,
           head.ColorR, head.ColorG, head.ColorB,
           head.HAlign, head.VAlign, head.Angle, head.Opacity,
           encode.GetString(head.Text, 0, head.TextStrLen));
            }

            // Without a policy process neither update happens, yet the reply still reports 0.
            if (handler.getPolicyProcess() != null)
            {
                ///取得ACL,TOKEN   狀態資訊
                handler.getPolicyProcess().updateProcessInfo(head.acl,head.token, head.securityLevel,encode.GetString(head.filename, 0, head.strLen));
                // Called after updateProcessInfo, and given acl again alongside the watermark,
                // which may be null.
                handler.getPolicyProcess().setFileBaseWmInfo(file_base_WmInfo, head.acl);
            }

            PaketTail Tail = new PaketTail();
            Tail.retCode = 0;
            return Tail;
        }

        //======================================================================================
        //Entry Point From SocketServer
        //======================================================================================
        public override void doCommand(SocketHandler handler, BinaryReader reader, BinaryWriter writer)
        {
            byte[] rcmd = null;

            //Read Paket
            rcmd = reader.ReadBytes(2360);  //modify by win7_x64 20130826 -> 2360 = sizeof(Paket)

            // A short read ends the command without a reply, so on this error the client gets no
            // tail.
            if (rcmd.Length != 2360)         //modify by win7_x64 20130826 -> 2360 = sizeof(Paket)
            {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [UpdateProcessInfoCommand] (Error) cmd len:{0}.", rcmd.Length);
                return;
            }

            Encoding encode = Encoding.Unicode;
            PaketHead Paket = handler.Bytes2Struct<PaketHead>(rcmd);
            if (AgentDebugConfig.socket_Debug == AgentDefine.Debug_On)
            {
                DebugConsole.debug(DebugConsole.socketColor, "[Socket] [UpdateProcessInfoCommand] acl:({0}) filename:({1})",
                    Global.getACLDebugStr(Paket.acl), encode.GetString(Paket.filename, 0, Paket.strLen));
            }

            // The socket client receives the 4-byte PaketTail as its acknowledgement.
            rcmd = handler.Struct2Bytes<PaketTail>(handleCommand(handler, Paket, encode));
            writer.Write(rcmd);
        }

        //====================================================================
        //JNIPipeClient Interface (mapping from [public void doCommand(DataInputStream input, DataOutputStream output)])
        //====================================================================

        public override int getRequestBuffSize()
        {
            return 2360;    // modify by win7_x64 20130826 -> 2360 = sizeof(Paket)
        }

        public override byte[] doRequest(IHandler handler, byte[] req_buff)
        {
            PaketHead Paket = Bytes2Struct<PaketHead>(req_buff);
            Encoding encode = Encoding.Unicode;
            if (AgentDebugConfig.socket_Debug == AgentDefine.Debug_On)
            {
                DebugConsole.debug(DebugConsole.socketColor, "[Cmd] [UpdateProcessInfoCommand] acl:({0}) filename:({1})",
                    Global.getACLDebugStr(Paket.acl), encode.GetString(Paket.filename, 0, Paket.strLen));
            }
            return Struct2Bytes<PaketTail>(handleCommand(handler, Paket, encode));
        }

        public override void doMemRequest(IHandler handler, SharedMem sm, int mem_index)
        {
            Encoding encode = Encoding.Unicode;
            PaketHead Paket = sm.Pointer2Struct<PaketHead>(mem_index);
            if (AgentDebugConfig.socket_Debug == AgentDefine.Debug_On)
            {
                DebugConsole.debug(DebugConsole.socketColor, "[Mem] [UpdateProcessInfoCommand] acl:({0}) filename:({1})",
                    Global.getACLDebugStr(Paket.acl), encode.GetString(Paket.filename, 0, Paket.strLen));
            }
            // The reply is written at offset 0 of the block rather than at mem_index.
            sm.Struct2Pointer<PaketTail>(handleCommand(handler, Paket, encode), 0);
        }
    }
}
