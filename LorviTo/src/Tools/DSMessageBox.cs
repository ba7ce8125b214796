namespace LorviTo.Tools
{
    /// <summary>
    /// The extension's message box: MINOZA's, in the user's language.
    /// </summary>
    public class DSMessageBox
    {
        public static void Show(string msg)
        {
            Show(msg, DSRuntime.ProductName);
        }

        public static void Show(string msg, string title)
        {
            MINOZA.Forms.DSMessageBox.Show(DSRuntime.LocaleId, msg, title);
        }
    }

    /// <summary>
    /// A yes/no question; true when the user answers yes.
    /// </summary>
    public class DSPromptBox
    {
        public static bool Show(string msg, string title)
        {
            return System.Windows.Forms.MessageBox.Show(msg, title, System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes;
        }
    }
}
