/*
 * Shows a DebugForm on a separate STA thread and keeps that thread pumping window messages for it.
 * startThread creates the thread, and showFunc runs on it. Application.Run blocks first; after it
 * returns, a Win32 GetMessage, TranslateMessage and DispatchMessage loop runs until it sees
 * WM_QUIT or GetMessage returns 0.
 */
using System;

using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DSClientProxy.com.lanmeno.dsclient.proxy.form
{
    public class DebugFormThread
    {

        /// <summary>
        /// Set by the constructor; shown only on the thread started by startThread.
        /// </summary>
        private DebugForm form;

        private static int WM_QUIT = 0x0012;
        /// <summary>
        /// Field order must match the Win32 MSG layout so that GetMessage fills each field
        /// correctly.
        /// </summary>
        private struct MSG
        {
            public IntPtr hwmd;
            public int message;
            public IntPtr wParam;
            public IntPtr lParam;
            public int time;
            public POINTAPI pt;
        }

        private struct POINTAPI
        {
            public int x;
            public int y;
        }

        private enum PeekMessageOption : int
        {
            PM_NOREMOVE = 0,
            PM_REMOVE = 0x0001
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool PeekMessage(ref MSG lpMsg, int hwnd, int wMsgFilterMin, int wMsgFilterMax, PeekMessageOption wRemoveMsg);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetMessage(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool TranslateMessage(ref MSG lpMsg);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int DispatchMessage(ref MSG lpMsg);



        /// <summary>
        /// Only stores the form; nothing is shown until startThread runs.
        /// </summary>
        public DebugFormThread(DebugForm f)
        {
            this.form = f;
        }

        public void startThread()
        {
            Thread th = new Thread(new ThreadStart(this.showFunc));
            // Windows Forms needs an STA thread, and the apartment state must be set before Start.
            th.SetApartmentState(ApartmentState.STA);
            th.Start();
        }

        private Boolean isWork = true;

        public void showFunc()
        {
            this.form.Show();
            // Mono's windows take no part in the Win32 message calls below: its own loop runs them
            // on this thread (until Application.Exit), as the loop below does on Windows.
            Application.Run();
            MSG msg = new MSG();
            while (isWork)
            {
                try
                {
                    // A zero handle and a 0,0 filter take any message for any window of this
                    // thread, blocking until one arrives.
                    int r = GetMessage(out msg, IntPtr.Zero, 0, 0);
                    if (r == 0)
                    {
                        // WM_QUIT의 경우 GetMessage는 메시지를 읽어올 때 위와 같이 0을 리턴합니다.
                        break;
                    }
                    else if (r == -1)
                    {
                        // 이런 경우는 있을 수 없으나 혹시 모를 경우를 대비하여 따로 처리해줍니다.
                    }
                    else
                    {
                        // WM_QUIT의 경우 따로 처리하여 루프를 빠져나갑니다.
                        if (msg.message == WM_QUIT)
                        {
                            // Leaving the loop reaches the exit log below.
                            break;
                        }
                        // Turns key messages into character messages before DispatchMessage passes
                        // them to the window procedure.
                        TranslateMessage(ref msg);
                        DispatchMessage(ref msg);
                    }

                }
                catch (Exception ex)
                {
                    // An exception is logged and the loop goes on to the next message.
                    GUICtrl.writeException(ex);
                }

            }
            GUICtrl.debug("**** DebugFormThread exit. ****");
        }
    }
}
