using System;
using System.Drawing;
using System.Windows.Forms;

namespace DSAgent
{
    /// <summary>
    /// The agent's main window: never seen (no taskbar button, off screen, transparent); it owns
    /// the agent's dialogs and runs work that must happen on the UI thread (clickMenu).
    /// </summary>
    public class Form1 : Form
    {
        public delegate void DoVoidFunc();

        public Form1()
        {
            this.Text = "DSAgent";
            this.ShowInTaskbar = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(-32000, -32000);
            this.Size = new Size(1, 1);
            this.Opacity = 0;
        }

        /// <summary>
        /// Runs func on the UI thread, without waiting for it.
        /// </summary>
        public void clickMenu(DoVoidFunc func)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(func);
            }
            else
            {
                func();
            }
        }
    }
}
