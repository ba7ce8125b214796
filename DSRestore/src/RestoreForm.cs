using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DSRestore
{
    /// <summary>
    /// The versions of a file that DSAgent keeps in the .wnjbk folder beside it (name.wnjbak the
    /// newest, name.wnjbak.1, .2, ... older ones), listed with their times; the chosen one is
    /// copied over the file, and the window closes.
    /// </summary>
    public class RestoreForm : Form
    {
        private string mFilename;
        private ListView mList = new ListView();
        private Button mRestore = new Button();
        private Button mCancel = new Button();

        public RestoreForm(string filename)
        {
            mFilename = filename;

            Text = "還原版本 - " + Path.GetFileName(filename);
            ClientSize = new Size(480, 300);
            StartPosition = FormStartPosition.CenterScreen;

            mList.View = View.Details;
            mList.FullRowSelect = true;
            mList.MultiSelect = false;
            mList.HideSelection = false;
            mList.Location = new Point(8, 8);
            mList.Size = new Size(464, 248);
            mList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            mList.Columns.Add("版本", 200);
            mList.Columns.Add("修改時間", 150);
            mList.Columns.Add("大小", 90, HorizontalAlignment.Right);
            mList.DoubleClick += delegate { RestoreSelected(); };

            mRestore.Text = "還原";
            mRestore.Location = new Point(316, 264);
            mRestore.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            mRestore.Click += delegate { RestoreSelected(); };

            mCancel.Text = "取消";
            mCancel.Location = new Point(397, 264);
            mCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            mCancel.Click += delegate { Close(); };

            Controls.Add(mList);
            Controls.Add(mRestore);
            Controls.Add(mCancel);
            AcceptButton = mRestore;
            CancelButton = mCancel;

            foreach (string version in ListVersions(filename))
            {
                FileInfo fi = new FileInfo(version);
                ListViewItem item = new ListViewItem(fi.Name);
                item.SubItems.Add(fi.LastWriteTime.ToString("yyyy/MM/dd HH:mm:ss"));
                item.SubItems.Add(fi.Length.ToString("N0"));
                item.Tag = version;
                mList.Items.Add(item);
            }
            if (mList.Items.Count > 0)
            {
                mList.Items[0].Selected = true;
                mList.Items[0].Focused = true;
            }
            mRestore.Enabled = mList.Items.Count > 0;
            ActiveControl = mList;
        }

        /// <summary>
        /// The file's versions, newest first: .wnjbk\name.wnjbak, then .wnjbak.1, .wnjbak.2, ...
        /// while they exist.
        /// </summary>
        public static List<string> ListVersions(string filename)
        {
            List<string> versions = new List<string>();
            string backup = Path.GetDirectoryName(filename) + @"\.wnjbk\" + Path.GetFileName(filename) + ".wnjbak";
            if (File.Exists(backup))
                versions.Add(backup);
            for (int i = 1; File.Exists(backup + "." + i); i++)
                versions.Add(backup + "." + i);
            return versions;
        }

        private void RestoreSelected()
        {
            if (mList.SelectedItems.Count == 0)
                return;
            string version = (string)mList.SelectedItems[0].Tag;
            File.Copy(version, mFilename, true);
            Close();
        }
    }
}
