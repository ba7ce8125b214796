/*
 * Wraps a virtual desktop: the base class is empty, and the Windows 10 subclass captures
 * Desktop.Current when constructed.
 */
using DSShared.com.lanmeno.dsclient.virtualdesktop;

namespace DSAgent.com.lanmeno.dsclient.agent.platform.vd
{
    public class VDesktop
    {
        public VDesktop() { }
    }


    public class VDesktop_Win10 : VDesktop
    {
        Desktop desktop;
        public VDesktop_Win10()
        {
            desktop = Desktop.Current;
        }
    }


}
