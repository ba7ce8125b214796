using System;
using System.Runtime.InteropServices;
using System.Threading;
using DSAgent.com.lanmeno.dsclient.sharedmemory.mem;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.sharedmemory
{
    /// <summary>
    /// The state words of a channel, at the start of its Info block: the client's (1 open, 2
    /// closed) and the agent's (1 serving).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ChannelInfo
    {
        public int Mem_Client_State;
        public int Mem_Server_State;
    }

    /// <summary>
    /// The shared context of the agent's session: a block __SharedMem_&lt;sid&gt;_Context of
    /// ContextSlots request slots, where a client that has made a channel puts the channel's id
    /// (into a free slot, 0), and the event __SharedMem_&lt;sid&gt;_Connect it then sets. The agent
    /// takes each id out of its slot and serves the channel.
    /// </summary>
    public class SharedContext : IDisposable
    {
        public const int ContextSlots = 64;

        public int sid;
        public String prefix;
        public SharedMem sm_Context;
        public AutoResetEvent connectEvent;

        public SharedContext(int sid)
        {
            this.sid = sid;
            this.prefix = "__SharedMem_" + sid;
        }

        public int initSharedContext()
        {
            sm_Context = new SharedMem(prefix + "_Context", ContextSlots * 4);
            if (!sm_Context.isOpen())
            {
                return -1;
            }
            connectEvent = ChannelContext.createEvent(prefix + "_Connect");
            return connectEvent == null ? -1 : 0;
        }

        /// <summary>The channel ids waiting in the slots, each taken out of its slot.</summary>
        public int[] takeRequests()
        {
            System.Collections.Generic.List<int> cids = new System.Collections.Generic.List<int>();
            for (int i = 0; i < ContextSlots; i++)
            {
                int cid = sm_Context.get_Int32(i * 4);
                if (cid != 0 && sm_Context.compareExchange_Int32(i * 4, 0, cid) == cid)
                {
                    cids.Add(cid);
                }
            }
            return cids.ToArray();
        }

        public void Dispose()
        {
            if (connectEvent != null)
            {
                connectEvent.Close();
                connectEvent = null;
            }
            if (sm_Context != null)
            {
                sm_Context.Dispose();
                sm_Context = null;
            }
        }
    }

    /// <summary>
    /// One channel between the agent and a hooked process, all named
    /// __SharedMem_&lt;sid&gt;_&lt;cid&gt;_...: the client makes the blocks Info (ChannelInfo) and Server
    /// (the command at offset 0 and its request from offset 4; the reply from offset 0) and the
    /// events Event_Client (held while the client lives) and Event_Server_Ack (set by the agent
    /// when a reply is ready); the agent makes Event_Server, which the client sets when a command
    /// is ready, and then marks itself serving in Info.
    /// </summary>
    public class ChannelContext
    {
        public const int ServerMemSize = 64 * 1024;
        public const int WAIT_TIMEOUT = 258;

        public SharedMemMgr smMgr;
        public SharedContext sharedContext;
        public int channelID;
        public String prefix;

        public SharedMem sm_Info;
        public SharedMem sm_Server;
        private AutoResetEvent event_Server;
        private IntPtr event_Server_Ack = IntPtr.Zero;

        public ChannelContext(SharedMemMgr mgr, SharedContext context, int cid)
        {
            smMgr = mgr;
            sharedContext = context;
            channelID = cid;
            prefix = context.prefix + "_" + cid;
        }

        public ChannelInfo sm_Channel_Info
        {
            get { return sm_Info.Pointer2Struct<ChannelInfo>(0); }
        }

        /// <summary>
        /// A named event of this process, waitable by a WaitHandle (the handle wrapped as
        /// FileMappingServerMgr wraps its own); null when it can't be made.
        /// </summary>
        public static AutoResetEvent createEvent(String name)
        {
            IntPtr h = NativeMethods.CreateEvent(IntPtr.Zero, false, false, name);
            if (h == IntPtr.Zero)
            {
                return null;
            }
            AutoResetEvent e = new AutoResetEvent(false);
            e.Close();
            GC.ReRegisterForFinalize(e);
#pragma warning disable 618
            e.Handle = h;
#pragma warning restore 618
            return e;
        }

        public int initChannelContext()
        {
            sm_Info = new SharedMem(prefix + "_Info");
            sm_Server = new SharedMem(prefix + "_Server");
            if (!sm_Info.isOpen() || !sm_Server.isOpen())
            {
                return -1;
            }
            event_Server_Ack = NativeMethods.OpenEvent(0x1F0003u, false, prefix + "_Event_Server_Ack");
            if (event_Server_Ack == IntPtr.Zero || !check_Event_Client())
            {
                return -1;
            }
            event_Server = createEvent(prefix + "_Event_Server");
            if (event_Server == null)
            {
                return -1;
            }
            sm_Info.set_Int32(4, 1);
            return 0;
        }

        public void closeChannelContext()
        {
            try
            {
                if (sm_Info != null && sm_Info.isOpen())
                {
                    sm_Info.set_Int32(4, 0);
                }
            }
            catch (Exception)
            {
            }
            if (event_Server != null)
            {
                event_Server.Close();
                event_Server = null;
            }
            if (sm_Server != null)
            {
                sm_Server.Dispose();
            }
            if (sm_Info != null)
            {
                sm_Info.Dispose();
            }
        }

        /// <summary>0 when the client has set Event_Server, WAIT_TIMEOUT (258) when it has not in time.</summary>
        public int waitfor_Event_Server(int timeout)
        {
            return event_Server.WaitOne(timeout, false) ? 0 : WAIT_TIMEOUT;
        }

        /// <summary>Whether the client still holds its Event_Client (the process still runs).</summary>
        public bool check_Event_Client()
        {
            return NativeMethods.OpenEvent(0x1F0003u, false, prefix + "_Event_Client") != IntPtr.Zero;
        }

        public int trigget_Event_Server_Ack()
        {
            return NativeMethods.SetEvent(event_Server_Ack) ? 0 : -1;
        }
    }
}
