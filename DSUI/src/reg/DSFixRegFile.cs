/*
 * Holds a config .reg path and its ".tmp" sibling, and writes a copy of the .reg with environment
 * variables expanded, which DSFixRegCtrl then imports.
 */
using System;
using System.IO;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.reg {
	/// <summary>
	///  (Reg.exe import 時只讀取檔案本身, 所以只能是本機位置) & (Reg.exe import 僅吃 UCS-2 Line Terminators File 格式檔) 
	/// </summary>
	public class DSFixRegFile {
		public String fixRegFilename = null;
		public String tmpRegFilename = null;
		public DSFixRegFile(String regFile) {
			fixRegFilename = Global.getWorkingConfigDirFile(regFile);
			tmpRegFilename = Global.getWorkingConfigDirFile(regFile + ".tmp");
		}
		public void expendRegFileToTmp() {
			// The source is opened first, so a missing or locked .reg throws out of this method
			// before the old .tmp is deleted.
			FileStream fs = new FileStream(fixRegFilename, FileMode.Open, FileAccess.Read);
			StreamReader sr = new StreamReader(fs);
			if (File.Exists(tmpRegFilename))
				File.Delete(tmpRegFilename);
			FileStream tFs = new FileStream(tmpRegFilename, FileMode.Create, FileAccess.Write);
			StreamWriter tSw = new StreamWriter(tFs);
			try {
				String line = sr.ReadLine();
				while (line != null) {
					// Each line is expanded on its own, so a variable reference split across two
					// lines is not expanded.
					String tLine = DSEnv.expandEnvironmentVariables(line);
					tSw.WriteLine(tLine);
					line = sr.ReadLine();
				}
			}
			finally {
				// Close errors are swallowed separately for the reader and the writer, so a
				// failure closing the source still lets the writer flush and close.
				try {
					sr.Close(); fs.Close();
				}
				catch (Exception) { }
				try {
					tSw.Flush(); tSw.Close(); tFs.Close();
				}
				catch (Exception) { }
			}
		}
	}
}
