using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BrightIdeasSoftware;
using ClientStub_CSharp.com.lanmeno.clientstub.server.data;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.form.dlp.fs
{
    /// <summary>
    /// The server's file system as a tree (the debug "FSView"): a folder row opens and closes on
    /// a double click, its children read from the server; files dropped on a row are uploaded
    /// into that folder (or beside that file).
    /// </summary>
    public class FSTreeView2 : Form
    {
        public static readonly String[] RootPaths = { "${DLPHome}", "${DLPClientConfig5}" };

        public String ip;
        public int port;
        public String webPath;
        public String uploadWebPath;
        public ObjectListView treeListView;

        private UploadCtrl uploadCtrl;
        private List<DLPFileSystemInfo> rows = new List<DLPFileSystemInfo>();
        private Dictionary<DLPFileSystemInfo, int> levels = new Dictionary<DLPFileSystemInfo, int>();
        private HashSet<DLPFileSystemInfo> expanded = new HashSet<DLPFileSystemInfo>();

        public FSTreeView2()
        {
            this.Text = "D-Security Server";
            this.Size = new Size(640, 480);

            treeListView = new ObjectListView();
            treeListView.Dock = DockStyle.Fill;
            treeListView.View = View.Details;
            treeListView.FullRowSelect = true;
            treeListView.AllowDrop = true;

            OLVColumn nameColumn = new OLVColumn();
            nameColumn.Text = "Name";
            nameColumn.Width = 360;
            nameColumn.AspectGetter = delegate (object o)
            {
                DLPFileSystemInfo info = (DLPFileSystemInfo)o;
                int level;
                levels.TryGetValue(info, out level);
                String mark = info.IsDirectory ? (expanded.Contains(info) ? "- " : "+ ") : "  ";
                return new String(' ', level * 4) + mark + info.Name;
            };
            OLVColumn sizeColumn = new OLVColumn();
            sizeColumn.Text = "Size";
            sizeColumn.Width = 100;
            sizeColumn.AspectGetter = delegate (object o)
            {
                DLPFileSystemInfo info = (DLPFileSystemInfo)o;
                return info.IsDirectory ? "" : "" + info.Length;
            };
            OLVColumn timeColumn = new OLVColumn();
            timeColumn.Text = "Modified";
            timeColumn.Width = 150;
            timeColumn.AspectGetter = delegate (object o)
            {
                return ((DLPFileSystemInfo)o).LastWriteTime.ToString();
            };
            treeListView.AllColumns.Add(nameColumn);
            treeListView.AllColumns.Add(sizeColumn);
            treeListView.AllColumns.Add(timeColumn);
            treeListView.Columns.AddRange(new ColumnHeader[] { nameColumn, sizeColumn, timeColumn });

            treeListView.DoubleClick += new EventHandler(treeListView_DoubleClick);
            treeListView.DragEnter += new DragEventHandler(treeListView_DragEnter);
            treeListView.DragDrop += new DragEventHandler(treeListView_DragDrop);
            this.Controls.Add(treeListView);

            uploadCtrl = new UploadCtrl(this);
        }

        public void initForm(String ip, int port, String webPath, String uploadWebPath)
        {
            this.ip = ip;
            this.port = port;
            this.webPath = webPath;
            this.uploadWebPath = uploadWebPath;
            rows.Clear();
            levels.Clear();
            expanded.Clear();
            foreach (String root in RootPaths)
            {
                DLPFileSystemInfo info = new DLPFileSystemInfo(ip, port, webPath, new DSFolder(root, root, 0, 0));
                rows.Add(info);
                levels[info] = 0;
            }
            treeListView.SetObjects(rows);
        }

        private void treeListView_DoubleClick(object sender, EventArgs e)
        {
            DLPFileSystemInfo info = treeListView.SelectedObject as DLPFileSystemInfo;
            if (info == null || !info.IsDirectory)
            {
                return;
            }
            try
            {
                if (expanded.Contains(info))
                    collapse(info);
                else
                    expand(info);
                treeListView.SetObjects(rows);
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }

        private void expand(DLPFileSystemInfo info)
        {
            int at = rows.IndexOf(info) + 1;
            int level = levels[info] + 1;
            foreach (DLPFileSystemInfo child in info.GetFileSystemInfos())
            {
                rows.Insert(at++, child);
                levels[child] = level;
            }
            expanded.Add(info);
        }

        private void collapse(DLPFileSystemInfo info)
        {
            int at = rows.IndexOf(info) + 1;
            int level = levels[info];
            while (at < rows.Count && levels[rows[at]] > level)
            {
                expanded.Remove(rows[at]);
                levels.Remove(rows[at]);
                rows.RemoveAt(at);
            }
            expanded.Remove(info);
        }

        private void treeListView_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void treeListView_DragDrop(object sender, DragEventArgs e)
        {
            String[] files = e.Data.GetData(DataFormats.FileDrop) as String[];
            Point p = treeListView.PointToClient(new Point(e.X, e.Y));
            OLVListItem target = treeListView.GetItemAt(p.X, p.Y) as OLVListItem;
            if (files == null || target == null)
            {
                return;
            }
            try
            {
                uploadCtrl.uploadFile(target, files);
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
        }
    }
}
