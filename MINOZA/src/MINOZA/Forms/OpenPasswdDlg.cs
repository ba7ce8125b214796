using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MINOZA.Forms
{
	/// <summary>
	/// Asks for the open password of a FreeView file.
	/// </summary>
	public class OpenPasswdDlg : Form
	{
		private TextBox mPassword = new TextBox();

		private OpenPasswdDlg(string filename)
		{
			Text = Path.GetFileName(filename);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(300, 100);

			Label label = new Label();
			label.Text = I18N.GetLang().MenuTitleForFVOpen;
			label.Location = new Point(12, 12);
			label.AutoSize = true;

			mPassword.PasswordChar = '*';
			mPassword.Location = new Point(12, 36);
			mPassword.Width = 276;

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Location = new Point(132, 66);

			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.Location = new Point(213, 66);

			Controls.AddRange(new Control[] { label, mPassword, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// The typed password, or null when cancelled.
		/// </summary>
		public static string Show(int localeId, string filename)
		{
			using (OpenPasswdDlg dlg = new OpenPasswdDlg(filename))
			{
				return (dlg.ShowDialog() == DialogResult.OK) ? dlg.mPassword.Text : null;
			}
		}
	}
}
