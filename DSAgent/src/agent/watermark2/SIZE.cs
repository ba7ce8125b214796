/*
 * Win32 SIZE extent, with cx as width and cy as height.
 */
namespace DSAgent.com.lanmeno.dsclient.agent.watermark2
{
    public struct SIZE
    {
        public int cx;

        public int cy;
    }
}
