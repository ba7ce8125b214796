using System;
using System.Drawing;
using System.Windows.Forms;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.property;

namespace DSUI.com.lanmeno.dsclient.ui.form
{
    /// <summary>
    /// The desktop icon of the client (DSSetting UseIconForm=1): a small window with the tray
    /// icon's picture, always on top, that can be dragged; its right button opens the tray menu.
    /// Where it stands is kept in the user's UI settings ([IconForm] X, Y).
    /// </summary>
    public class IconForm : Form
    {
        private Form1 mainForm;
        private PictureBox iconBox;
        private Point dragStart;
        private bool isDragging = false;

        public IconForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(40, 40);
            iconBox = new PictureBox() { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.CenterImage };
            Controls.Add(iconBox);

            iconBox.MouseDown += delegate(object s, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    isDragging = true;
                    dragStart = e.Location;
                }
            };
            iconBox.MouseMove += delegate(object s, MouseEventArgs e)
            {
                if (isDragging)
                {
                    Location = new Point(Location.X + e.X - dragStart.X, Location.Y + e.Y - dragStart.Y);
                }
            };
            iconBox.MouseUp += delegate(object s, MouseEventArgs e)
            {
                isDragging = false;
                if (e.Button == MouseButtons.Right && mainForm != null)
                {
                    mainForm.contextMenuStrip1.Show(this, e.Location);
                }
            };
        }

        public void initForm(Form1 form)
        {
            mainForm = form;
            Icon icon = form.notifyIcon.Icon;
            if (icon != null)
            {
                iconBox.Image = icon.ToBitmap();
            }
        }

        /// <summary>
        /// Puts the window where it was left; the first time, at the top right of the screen.
        /// </summary>
        public void initShowForm(UISettingCtrl uiSettingCtrl)
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            int x = NativeMethods.getPrivateProfileInt("IconForm", "X", area.Right - Width - 20, uiSettingCtrl.iniFileName);
            int y = NativeMethods.getPrivateProfileInt("IconForm", "Y", area.Top + 20, uiSettingCtrl.iniFileName);
            Location = new Point(x, y);
        }

        public void saveUI_Info(UISettingCtrl uiSettingCtrl)
        {
            NativeMethods.writePrivateProfileString("IconForm", "X", "" + Location.X, uiSettingCtrl.iniFileName);
            NativeMethods.writePrivateProfileString("IconForm", "Y", "" + Location.Y, uiSettingCtrl.iniFileName);
        }
    }
}
