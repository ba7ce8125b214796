/*
 * Runs a background loop that calls the manager's searchCmd each time its fileCmdEvent is
 * signalled, or every 3 seconds otherwise; stop only clears a flag, so the thread ends after its
 * current wait.
 */
using System;
using System.Windows.Forms;

using System.Threading;

using DSShared.com.lanmeno.dsclient.transfer;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.filemapping {
	public class CheckFileCmdThread {
		public Thread thread;
		public FileMappingServerMgr fmsMgr;

		public int scan_timeout_interval = 3*1000;

		private Boolean isWork;
		public WaitHandle[] waitHandles;

		public CheckFileCmdThread(FileMappingServerMgr mgr) {
			fmsMgr = mgr;
		}

		public void start() {
			waitHandles = new WaitHandle[1];
			waitHandles[0] = fmsMgr.fileCmdEvent;

			isWork = true;
			thread = new Thread(new ThreadStart(this.run));
			thread.Start();
		}

		public void stop() {
			isWork = false;
		}

		public void run() {
			while(isWork) {
				WaitHandle.WaitAny(waitHandles, scan_timeout_interval, false);
				// Rechecked after waking so that a stop during the wait skips one more search.
				if(isWork) {
					this.fmsMgr.searchCmd();
				}
			}
		}
	}
}
