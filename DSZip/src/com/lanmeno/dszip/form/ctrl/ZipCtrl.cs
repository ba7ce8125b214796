using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.util;

using DSZip.com.lanmeno.dszip.util;

namespace DSZip.com.lanmeno.dszip.form.ctrl
{
	/// <summary>
	/// Sits between the zipper and the progress window: MINOZA.Zipper reports through this interface,
	/// and every callback writes to zipForm, so setZipForm must be called before doAction.
	/// </summary>
	public class ZipCtrl : MINOZA.IZipProgressCB
	{
		public ZipForm zipForm;
		public string  zipFilename;
		public string[] path_list;
		
		public ZipCtrl(string filename, string[] list)
		{
			zipFilename = filename;
			path_list   = list;
		}

		public void setZipForm(ZipForm form) {
			this.zipForm = form;
		}
		public virtual string getTitle() { 
			return GUICtrl.getInstance().getResString("ZipCtrl_Msg1");
		}
		public virtual string getAction() { 
			return GUICtrl.getInstance().getResString("ZipCtrl_Msg2");
		}

		#region 구현 IZipProgressCB

		/// <summary>
		/// 전체 파일의 개수 설정
		/// </summary>
		public long TotalEntries
		{
			set { this.zipForm.setTotalFileCount(value); } 
			get { return this.zipForm.totalFileCount; }
		}
		
		/// <summary>
		/// Zip가 처리할 파일의 상대 크기
		/// </summary>
		public long TotalBytes 
		{
			set  { this.zipForm.setTotoalCount(value); }
			get  { return this.zipForm.totalCount; }	
		}

		/// <summary>
		/// 처리된 현재 파일들의 누적 크기
		/// </summary>
		/// <param name="bytes"></param>
		public void PerformBytes(long bytes) {
			// Adds to the count the form currently shows, so the total only stays right if nothing
			// else updates currentCount during the run.
			this.zipForm.updateCount(this.zipForm.currentCount + bytes);
		}

		/// <summary>
		/// 파일 목록 개수 1 증가
		/// </summary>
		public void PerformEntry() {
			this.zipForm.updateFileCount(this.zipForm.currentFileCount + 1);
		}

		/// <summary>
		/// 파일명 업데이트
		/// </summary>
		/// <param name="filename"></param>
		public void Processing(string filename) {
			this.zipForm.updateActionName(filename);
		}
		#endregion
		
		public virtual void doAction() {
			
			// Log
			DSZip.com.lanmeno.dszip.util.Logger.getInstance().logMsg("[ZipCtrl] Zipper({0})", zipFilename);
			// Passes this object as the progress callback, so the zipper's reports reach zipForm
			// while Zip runs.
			new MINOZA.Zipper(zipFilename, this).Zip(path_list); 
		}
	}
}
