/*
 * Values for SetWindowDisplayAffinity; Monitor shows the window only on monitors.
 */
namespace DSAgent.com.lanmeno.dsclient.agent.watermark2
{
    public enum DisplayAffinity : uint
    {
        None = 0x00000000,
        Monitor = 0x00000001,
    }
}
