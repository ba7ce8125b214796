using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.common
{
    /// <summary>
    /// Text box for MAC addresses: hexadecimal digits and the separators '-', ':' and ',' only,
    /// shown in upper case.
    /// </summary>
    public class matb : TextBox
    {
        public matb()
        {
            this.CharacterCasing = CharacterCasing.Upper;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            bool isHex = (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
            if (!isHex && c != '-' && c != ':' && c != ',' && !char.IsControl(c))
            {
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }
    }
}
