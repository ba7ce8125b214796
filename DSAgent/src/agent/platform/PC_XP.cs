/*
 * Supplies the XP behaviour of the platform layer by building the XP variants of the two
 * layered-window helpers. Everything else, including raw window rectangles and DPI unawareness,
 * comes from the base class.
 */
using System;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.layered;
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.platform
{
    public class PC_XP : PlatformCtrl
    {
        public PC_XP(int major, int minor, String name) : base(major, minor, name) {


        }

        public override String getPlatformName()
        {
            return "XP";
        }


        public override UpdateLayeredWindowIndirectHelper factoryUpdateLayeredWindowIndirectHelper(SWMain_CysatoFrame swMain_CysatoFrame)
        {

            // Takes the window, its rectangle size and the process DPI awareness from the frame,
            // exactly as the base factory does.
            NativeMethods.PROCESS_DPI_AWARENESS pAware = swMain_CysatoFrame.swProcess.swPolicyProcess.getProcessAware();
            return new UpdateLayeredWindowIndirectHelper_XP(swMain_CysatoFrame.cysatoFrameWnd, swMain_CysatoFrame.getWnRectangle().Width, swMain_CysatoFrame.getWnRectangle().Height, pAware);

        }


        public override SWFW_UpdateLayeredWindowHelper factorySWFW_UpdateLayeredWindowHelper()
        {
            return new SWFW_UpdateLayeredWindowHelper_XP();
        }

    }
}
