using DSUI.com.lanmeno.dsclient.ui.mode.online.server;

namespace DSUI.com.lanmeno.dsclient.ui.mode
{
    /// <summary>
    /// Client 端, 能夠接受 Server 通知的類別之 Interface
    /// </summary>
    public interface IDSEventReceiver
    {
        /// <summary>
        /// Gives the server-event controller that routes server notifications to this receiver.
        /// </summary>
        ServerEventCtrl getServerEventCtrl();
    }
}
