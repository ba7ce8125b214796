namespace DSZip.com.lanmeno.dszip.form.ctrl
{
	/// <summary>
	/// The unpacking side of ZipCtrl: the archive is unpacked into outputDir, reporting to the same
	/// progress window.
	/// </summary>
	public class UnzipCtrl : ZipCtrl
	{
		public string outputDir;

		public UnzipCtrl(string filename, string outputDir)
			: base(filename, new string[0])
		{
			this.outputDir = outputDir;
		}

		public override string getTitle() {
			return GUICtrl.getInstance().getResString("UnzipCtrl_Msg1");
		}
		public override string getAction() {
			return GUICtrl.getInstance().getResString("UnzipCtrl_Msg2");
		}

		public override void doAction() {
			DSZip.com.lanmeno.dszip.util.Logger.getInstance().logMsg("[UnzipCtrl] Unzipper({0}) to ({1})", zipFilename, outputDir);
			new MINOZA.Zipper(zipFilename, this).Unzip(outputDir);
		}
	}
}
