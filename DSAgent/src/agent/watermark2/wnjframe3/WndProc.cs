/*
 * Win32 window procedure signature; nint parameters follow the process's pointer width.
 */
namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.wnjframe3
{
    internal delegate nint WndProc(nint hWnd, uint msg, nint wParam, nint lParam);
}
