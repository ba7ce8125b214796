using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DSBackupUtil.com.lanmeno.deploy.backup.form.property;
using FluentFTP;

namespace DSBackupUtil.com.lanmeno.deploy.backup.form
{
    /// <summary>
    /// The backup browser: the settings of BackupServer.ini in a grid (load, apply, save plain or
    /// DES-encrypted), the backup server's tree once connected, download of the selected file, and
    /// the output pane.
    /// </summary>
    public class Form1 : Form
    {
        public TextBox outputUI;
        public PropertyGrid settingGrid;
        public TreeView ftpTree;
        public PropertySettingGrid propertySetting;
        public float formDpi = 1;

        private ToolStrip toolStrip;
        private ToolStripButton connectButton;
        private ToolStripButton disconnectButton;
        private ToolStripButton downloadButton;

        public Form1()
        {
            Text = "DSBackupUtil";
            ClientSize = new Size(900, 600);

            toolStrip = new ToolStrip();
            toolStrip.Items.Add(new ToolStripButton("Load ini...", null, (s, e) => loadIni()));
            toolStrip.Items.Add(new ToolStripButton("Apply", null, (s, e) => applySetting()));
            toolStrip.Items.Add(new ToolStripButton("Save ini...", null, (s, e) => saveIni(false)));
            toolStrip.Items.Add(new ToolStripButton("Save encrypted ini...", null, (s, e) => saveIni(true)));
            toolStrip.Items.Add(new ToolStripSeparator());
            connectButton = new ToolStripButton("Connect", null, (s, e) => connect());
            disconnectButton = new ToolStripButton("Disconnect", null, (s, e) => DataModel.getInstance().disconnect());
            downloadButton = new ToolStripButton("Download...", null, (s, e) => download());
            toolStrip.Items.Add(connectButton);
            toolStrip.Items.Add(disconnectButton);
            toolStrip.Items.Add(downloadButton);

            settingGrid = new PropertyGrid();
            settingGrid.Dock = DockStyle.Fill;
            ftpTree = new TreeView();
            ftpTree.Dock = DockStyle.Fill;
            ftpTree.BeforeExpand += (s, e) => fillNode(e.Node);
            outputUI = new TextBox();
            outputUI.Multiline = true;
            outputUI.ReadOnly = true;
            outputUI.ScrollBars = ScrollBars.Both;
            outputUI.Dock = DockStyle.Fill;

            SplitContainer top = new SplitContainer();
            top.Dock = DockStyle.Fill;
            top.SplitterDistance = 400;
            top.Panel1.Controls.Add(settingGrid);
            top.Panel2.Controls.Add(ftpTree);
            SplitContainer main = new SplitContainer();
            main.Dock = DockStyle.Fill;
            main.Orientation = Orientation.Horizontal;
            main.SplitterDistance = 400;
            main.Panel1.Controls.Add(top);
            main.Panel2.Controls.Add(outputUI);

            Controls.Add(main);
            Controls.Add(toolStrip);
        }

        public void initForm()
        {
            using (Graphics g = CreateGraphics())
            {
                formDpi = g.DpiY / 96f;
            }
            event_loadBackupServerIni();
            event_disconnected();
        }

        /// <summary>The grid shows the settings of the ini now loaded.</summary>
        public void event_loadBackupServerIni()
        {
            propertySetting = new PropertySettingGrid();
            propertySetting.loadSetting(DataModel.getInstance().bsIni);
            settingGrid.SelectedObject = propertySetting;
            outputMsg("Settings: " + DataModel.getInstance().bsIni.iniFileName + Environment.NewLine);
        }

        public void event_connected()
        {
            onUI(() =>
            {
                outputMsg("Connected to " + DataModel.getInstance().backupFtpCtrl.ftpHost + ":" + DataModel.getInstance().backupFtpCtrl.ftpPort + Environment.NewLine);
                ftpTree.Nodes.Clear();
                ftpTree.Nodes.Add(createNode(DataModel.getInstance().ftpRoot));
                ftpTree.Nodes[0].Expand();
                connectButton.Enabled = false;
                disconnectButton.Enabled = downloadButton.Enabled = true;
            });
        }

        public void event_disconnected()
        {
            onUI(() =>
            {
                ftpTree.Nodes.Clear();
                connectButton.Enabled = true;
                disconnectButton.Enabled = downloadButton.Enabled = false;
            });
        }

        /// <summary>Lists the folder's entries from the server, once.</summary>
        public void expendFtpFileSystemInfo(FtpFileSystemInfo f)
        {
            if (f.children != null)
            {
                return;
            }
            List<FtpFileSystemInfo> children = new List<FtpFileSystemInfo>();
            if (f.IsDirectory)
            {
                foreach (FtpListItem item in DataModel.getInstance().ftpClient.GetListing(f.FullName))
                {
                    children.Add(new FtpFileSystemInfo(item));
                }
            }
            f.children = children;
        }

        public void outputException(Exception ex)
        {
            onUI(() => outputUI.AppendText("Error: " + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine));
        }

        public void outputMsg(string msg)
        {
            onUI(() => outputUI.AppendText(msg));
        }

        private void onUI(Action a)
        {
            if (IsHandleCreated && InvokeRequired)
            {
                Invoke(a);
            }
            else
            {
                a();
            }
        }

        private TreeNode createNode(FtpFileSystemInfo f)
        {
            TreeNode node = new TreeNode(f.Name);
            node.Tag = f;
            if (f.IsDirectory)
            {
                node.Nodes.Add(new TreeNode("..."));
            }
            return node;
        }

        private void fillNode(TreeNode node)
        {
            FtpFileSystemInfo f = (FtpFileSystemInfo)node.Tag;
            if (f.children != null && node.Nodes.Count > 0 && node.Nodes[0].Tag != null)
            {
                return;
            }
            try
            {
                expendFtpFileSystemInfo(f);
                node.Nodes.Clear();
                foreach (FtpFileSystemInfo child in f.children)
                {
                    node.Nodes.Add(createNode(child));
                }
            }
            catch (Exception ex)
            {
                outputException(ex);
            }
        }

        private void loadIni()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "ini (*.ini)|*.ini|*.*|*.*";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    GUICtrl.getInstance().event_loadBackupServerIni(dlg.FileName);
                }
            }
        }

        /// <summary>The grid's values go into the loaded settings.</summary>
        public void applySetting()
        {
            propertySetting.saveSetting(DataModel.getInstance().bsIni);
            DataModel.getInstance().afterBackupServerIniUpdate();
        }

        private void saveIni(bool isEncrypt)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "ini (*.ini)|*.ini|*.*|*.*";
                dlg.FileName = "BackupServer.ini";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    applySetting();
                    DataModel.getInstance().saveBackupServerIni(dlg.FileName, isEncrypt);
                    outputMsg("Saved " + (isEncrypt ? "(encrypted) " : "") + dlg.FileName + Environment.NewLine);
                }
            }
        }

        private void connect()
        {
            applySetting();
            DataModel.getInstance().connect();
        }

        private void download()
        {
            if (ftpTree.SelectedNode == null || ftpTree.SelectedNode.Tag == null)
            {
                return;
            }
            FtpFileSystemInfo f = (FtpFileSystemInfo)ftpTree.SelectedNode.Tag;
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                try
                {
                    GUICtrl.getInstance().downloadCtrl.downloadFtpFile(f, dlg.SelectedPath);
                    outputMsg("Downloaded " + f.FullName + " to " + dlg.SelectedPath + Environment.NewLine);
                }
                catch (Exception ex)
                {
                    outputException(ex);
                }
            }
        }
    }
}
