/*
 * Win32 POINT layout; C# structs default to sequential layout for interop.
 */
namespace DSAgent.com.lanmeno.dsclient.agent.watermark2
{
    public struct POINT
    {
        public int x;

        public int y;
    }
}
