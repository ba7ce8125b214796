/*
 * Adds clipboard enforcement to a PolicyProcess. When an updateProcessInfo call finds copy and
 * paste not allowed, it empties the clipboard if a window of this process owns it. It then hands
 * the update to the base class.
 */
using System;
using System.Diagnostics;
using DSAgent.com.lanmeno.dsclient.property;
using DSAgent.com.lanmeno.dsclient.debug;
using System.Runtime.InteropServices;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.policy.ap
{
    public class IllustratorPP : PolicyProcess
    {
   
        [DllImport("user32.dll")] static extern bool EmptyClipboard();
        [DllImport("user32.dll")] static extern IntPtr GetOpenClipboardWindow();
        [DllImport("user32.dll", SetLastError = true)] static extern bool OpenClipboard(IntPtr hWndNewOwner);
        [DllImport("user32.dll", SetLastError = true)] static extern bool CloseClipboard();
        [DllImport("user32.dll")] static extern UInt32 GetWindowThreadProcessId(IntPtr hWnd, out UInt32 lpdwProcessId);

        [DllImport("user32.dll")] static extern IntPtr GetClipboardOwner();


        protected void clearSelfClipboard()
        {

            
            
                IntPtr hwnd = GetClipboardOwner();
                uint pid_c = 0;
                GetWindowThreadProcessId(hwnd, out pid_c);
                // Clearing is limited to clipboard data owned by this process, matched by
                // comparing the owner window's process id with the inherited pid.
                if (pid_c == this.pid)
                {
                    DebugConsole.debug(DebugConsole.specialPPColor, "[IllustratorPP] (Active ACL Change) 判斷目前並無使用 Clipboard 資料的權限, 清除 Clipboard 資料.");
                    OpenClipboard(hwnd);
                    EmptyClipboard();
                    CloseClipboard();
                }
          

        }





        public IllustratorPP(int p, String name, PolicyEntry pe, Process proc) : base(p, name, pe, proc)
        {
        
        
        }




		public override void updateProcessInfo(int a, int t, int s, String name)
		{
	
            try
            {
                // The permission check uses the incoming a and s together with the inherited acl
                // and securityLevel, before the base class processes the update.
                if (AclCtrl.getInstance().canCopyPaste(acl, securityLevel, a, s) ==false)
                {
                    clearSelfClipboard();

                }
            }
            catch (Exception e)
            {
                DebugConsole.writeException(e);
            }




			// Runs whether the check passed, cleared the clipboard or threw, because exceptions
			// are caught above.
			base.updateProcessInfo(a, t,  s, name);

		}
        






    }


}
