using System.Windows.Forms;

namespace MINOZA.Forms
{
	/// <summary>
	/// The library's message box; the locale id chooses nothing here, the texts come in the
	/// caller's language.
	/// </summary>
	public class DSMessageBox
	{
		public static DialogResult Show(int localeId, string text, string caption)
		{
			return MessageBox.Show(text, caption);
		}
	}
}
