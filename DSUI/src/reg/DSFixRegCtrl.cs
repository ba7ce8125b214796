/*
 * Applies registry fixes from .reg files in the config directory, one set for the current user and
 * one for admin. Each path builds a DSFixRegFile and returns silently when the source .reg is
 * absent. It then expands the file into a .tmp copy and stops with a log entry if no .tmp appears.
 * The per-user path runs DSReg.exe on the .tmp itself. The admin path only sends custom command
 * 200 to the DSDeployService Windows service.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.reg {
	public class DSFixRegCtrl {
		/// <summary>
		/// Single shared instance, built once by the static constructor before the first
		/// getInstance call.
		/// </summary>
		private static DSFixRegCtrl thisInstance = null;
		static DSFixRegCtrl() {
			thisInstance = new DSFixRegCtrl();
		}
		public static DSFixRegCtrl getInstance() {
			return DSFixRegCtrl.thisInstance;
		}
		public DSFixRegCtrl() {
		}
		public void doDSFixReg() {
			DSFixRegFile dfrFile = new DSFixRegFile(Global.DSFixReg);
			if (File.Exists(dfrFile.fixRegFilename) == false)
				return;
			// 1.) 將檔案展開處理後存到 tmp 檔中
			dfrFile.expendRegFileToTmp();
			if (File.Exists(dfrFile.tmpRegFilename) == false) {
				Logger.getInstance().logMsg("[DSFixRegCtrl.doDSFixReg] 無法展開 DSFixReg.reg, 不進行 Current User 機碼修正.");
				return;
			}
			String DSRegExe = Global.getWorkingDirFile(Global.DSRegExe);
			//2.) 執行 DSReg.exe import keyName
			try {
				Logger.getInstance().logMsg("[DSFixRegCtrl.doDSFixReg] DSReg.exe import \"" + dfrFile.tmpRegFilename + "\"");
				ProcessStartInfo psi = new ProcessStartInfo();
				psi.FileName = DSRegExe;
				psi.Arguments = "import " + "\"" + dfrFile.tmpRegFilename + "\"";
				psi.WindowStyle = ProcessWindowStyle.Hidden;
				psi.CreateNoWindow = true;
				// Process.Start returns without waiting, so the import's outcome and exit code are
				// never checked here.
				Process.Start(psi);
			}
			catch (Exception e) {
				Logger.getInstance().logException(e);
			}
		}
		public void doDSFixReg_Admin() {
			DSFixRegFile dfrFile = new DSFixRegFile(Global.DSFixReg_Admin);
			if (File.Exists(dfrFile.fixRegFilename) == false)
				return;
			// 1.) 將檔案展開處理後存到 tmp 檔中
			dfrFile.expendRegFileToTmp();
			if (File.Exists(dfrFile.tmpRegFilename) == false) {
				Logger.getInstance().logMsg("[DSFixRegCtrl.doDSFixReg_Admin] 無法展開 DSFixReg_Admin.reg, 不進行 Admin 機碼修正.");
				return;
			}
			//2.) 執行 DSReg.exe import keyName
			try {
				Logger.getInstance().logMsg("[DSFixRegCtrl.doDSFixReg_Admin] notify DSDeployService do DSReg.exe import \"" + dfrFile.tmpRegFilename + "\"");
				ServiceController sc = new ServiceController("DSDeployService");
				// Only the number 200 reaches the service; the .tmp path is not passed with the
				// command.
				sc.ExecuteCommand(200);
			}
			catch (Exception e) {
				Logger.getInstance().logException(e);
			}
		}
	}
}
