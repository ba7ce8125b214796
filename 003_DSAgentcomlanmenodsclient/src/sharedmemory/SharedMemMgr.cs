using System.Collections.Generic;
using DSAgent.com.lanmeno.dsclient.socket.command;

namespace DSAgent.com.lanmeno.dsclient.sharedmemory
{
    /// <summary>
    /// The shared-memory transport's channels to the hooked processes, each a command handler.
    /// </summary>
    public class SharedMemMgr
    {
        public List<IHandler> channelHandlers = new List<IHandler>();
    }
}
