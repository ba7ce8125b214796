/*
 * Flags for UpdateLayeredWindow's dwFlags, combined by OR; None passes no flag.
 */
using System;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2
{
    [Flags]
    public enum BlendFlags : uint
    {
        None = 0,
        ULW_COLORKEY = 0x00000001,
        ULW_ALPHA = 0x00000002,
        ULW_OPAQUE = 0x00000004
    }
}
