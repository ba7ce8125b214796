using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.hook
{
    /// <summary>
    /// The agent's global keyboard hook and the keys the policy disables: Print Screen (and
    /// Alt+Print Screen) while a policy process forbids screen capture. A disabled key is
    /// swallowed and logged as access denied.
    /// </summary>
    public class KBHandleThread
    {
        public const int VK_SNAPSHOT = 0x2C;
        public const int KeyPass = 0;
        public const int KeyDisabled = 1;

        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;

        [StructLayout(LayoutKind.Sequential)]
        private struct KBDLLHOOKSTRUCT
        {
            public int vkCode;
            public int scanCode;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        private delegate IntPtr LowLevelProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        private IntPtr hookHandle = IntPtr.Zero;
        private LowLevelProc hookProc;

        public void startHook()
        {
            if (hookHandle != IntPtr.Zero)
            {
                return;
            }
            hookProc = new LowLevelProc(hookCallback);
            hookHandle = SetWindowsHookEx(WH_KEYBOARD_LL, hookProc, Marshal.GetHINSTANCE(typeof(KBHandleThread).Module), 0);
            if (hookHandle == IntPtr.Zero)
            {
                Logger.getInstance().logMsg("[KBHandleThread] SetWindowsHookEx failed.(lasterror:" + Marshal.GetLastWin32Error() + ")");
            }
        }

        public void stopHook()
        {
            if (hookHandle != IntPtr.Zero)
            {
                UnhookWindowsHookEx(hookHandle);
                hookHandle = IntPtr.Zero;
            }
        }

        private IntPtr hookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0 && (wParam.ToInt32() == WM_KEYDOWN || wParam.ToInt32() == WM_SYSKEYDOWN))
            {
                KBDLLHOOKSTRUCT kb = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(KBDLLHOOKSTRUCT));
                if (handleDisableKey(kb.vkCode) == KeyDisabled)
                {
                    return new IntPtr(1);
                }
            }
            return CallNextHookEx(hookHandle, nCode, wParam, lParam);
        }

        /// <summary>
        /// KeyDisabled when the key must not reach the desktop (it is logged), else KeyPass.
        /// </summary>
        public int handleDisableKey(int vkCode)
        {
            if (vkCode != VK_SNAPSHOT)
            {
                return KeyPass;
            }
            AgentMgr am = AgentMgr.getInstance();
            try
            {
                if ((Control.ModifierKeys & Keys.Alt) != 0)
                {
                    if (am.policyMgr.canUserAltSnapShot(null))
                    {
                        return KeyPass;
                    }
                    am.logMgr.log_AccessDeny_AltPrintScreen(0, am.policyMgr.getCanNotUseAltSnapShotProcess());
                }
                else
                {
                    if (am.policyMgr.canUseSnapShot(false, null))
                    {
                        return KeyPass;
                    }
                    am.logMgr.log_AccessDeny_PrintScreen(0, am.policyMgr.listCanNotUseSnapShotProcess_ProcessNPolicy());
                }
                DebugConsole.debug(DebugConsole.debugColor, "[KBHandleThread] 禁止使用 Print Screen.");
                return KeyDisabled;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return KeyPass;
            }
        }
    }

    /// <summary>
    /// The agent's global mouse hook: the pointer's position goes to the screen watermark's view
    /// point.
    /// </summary>
    public class MouseHandleThread
    {
        private const int WH_MOUSE_LL = 14;
        private const int WM_MOUSEMOVE = 0x0200;

        [StructLayout(LayoutKind.Sequential)]
        private struct MSLLHOOKSTRUCT
        {
            public int x;
            public int y;
            public int mouseData;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        private delegate IntPtr LowLevelProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        private IntPtr hookHandle = IntPtr.Zero;
        private LowLevelProc hookProc;

        public void startHook()
        {
            if (hookHandle != IntPtr.Zero)
            {
                return;
            }
            hookProc = new LowLevelProc(hookCallback);
            hookHandle = SetWindowsHookEx(WH_MOUSE_LL, hookProc, Marshal.GetHINSTANCE(typeof(MouseHandleThread).Module), 0);
            if (hookHandle == IntPtr.Zero)
            {
                Logger.getInstance().logMsg("[MouseHandleThread] SetWindowsHookEx failed.(lasterror:" + Marshal.GetLastWin32Error() + ")");
            }
        }

        public void stopHook()
        {
            if (hookHandle != IntPtr.Zero)
            {
                UnhookWindowsHookEx(hookHandle);
                hookHandle = IntPtr.Zero;
            }
        }

        private IntPtr hookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0 && wParam.ToInt32() == WM_MOUSEMOVE)
            {
                MSLLHOOKSTRUCT ms = (MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(MSLLHOOKSTRUCT));
                try
                {
                    AgentMgr.getInstance().swatermarkCtrl.swViewPointCtrl.handleMousePoint(new System.Drawing.Point(ms.x, ms.y));
                }
                catch (Exception e)
                {
                    Logger.getInstance().logException(e);
                }
            }
            return CallNextHookEx(hookHandle, nCode, wParam, lParam);
        }
    }
}
