/*
 * Win32 RECT given as edges; width is right minus left.
 */
namespace DSAgent.com.lanmeno.dsclient.agent.watermark2
{
    public struct RECT
    {
        public int left;

        public int top;

        public int right;

        public int bottom;
    }
}
