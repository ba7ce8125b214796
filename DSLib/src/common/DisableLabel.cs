using System;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.common
{
    /// <summary>
    /// A label the mouse passes through: hovering and clicking reach the panel behind it, so a
    /// whole panel of labels acts as one button.
    /// </summary>
    public class DisableLabel : Label
    {
        private const int WM_NCHITTEST = 0x84;
        private const int HTTRANSPARENT = -1;

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_NCHITTEST)
            {
                m.Result = (IntPtr)HTTRANSPARENT;
                return;
            }
            base.WndProc(ref m);
        }
    }

    /// <summary>
    /// A picture box the mouse passes through, like DisableLabel.
    /// </summary>
    public class DisablePrictureBox : PictureBox
    {
        private const int WM_NCHITTEST = 0x84;
        private const int HTTRANSPARENT = -1;

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_NCHITTEST)
            {
                m.Result = (IntPtr)HTTRANSPARENT;
                return;
            }
            base.WndProc(ref m);
        }
    }
}
