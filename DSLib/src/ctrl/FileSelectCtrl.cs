using System;
using System.Collections.Generic;
using System.IO;
using BrightIdeasSoftware;

namespace DSLib.com.lanmeno.dslib.form.ctrl
{
    /// <summary>
    /// Adds chosen or dropped files to an owner's list: folders are walked for their files, each
    /// file becomes the owner's row type, and the owner decides which rows are kept.
    /// </summary>
    public class FileSelectCtrl
    {
        protected IFileSelectOwner owner;
        protected string[] files;
        protected ObjectListView listView;

        public FileSelectCtrl(IFileSelectOwner o, string[] selectFiles, ObjectListView olv)
        {
            this.owner = o;
            this.files = selectFiles;
            this.listView = olv;
        }

        /// <summary>
        /// A waiting form with a cancel button stands while the files are read; a cancel keeps
        /// the rows found so far.
        /// </summary>
        public void addSelectFileUI()
        {
            DSFormLib dsLib = owner.getDSLib();
            List<IData> range = new List<IData>();
            if (files != null)
            {
                WaitingCancelForm wf = dsLib.showWaitingCancelForm(owner.getOwnerForm(), "");
                try
                {
                    foreach (string f in files)
                    {
                        if (wf.isCancel)
                            break;
                        addPath(f, range, wf);
                    }
                }
                catch (Exception e)
                {
                    dsLib.logException(e);
                }
                finally
                {
                    dsLib.closeWaitingCancelForm(wf);
                }
            }
            owner.addRange(range);
            owner.buildList(true);
            if (range.Count > 0)
            {
                listView.EnsureModelVisible(range[range.Count - 1]);
            }
            afterAdd();
        }

        protected virtual void afterAdd()
        {
        }

        private void addPath(string path, List<IData> range, WaitingCancelForm wf)
        {
            if (Directory.Exists(path))
            {
                foreach (string sub in Directory.GetFileSystemEntries(path))
                {
                    if (wf.isCancel)
                        return;
                    addPath(sub, range, wf);
                }
                return;
            }
            if (!File.Exists(path))
                return;
            wf.setMsg(path);
            IData data = owner.createDataInstance(path);
            foreach (IData d in range)
            {
                if (d.fileInfo.FullName.Equals(data.fileInfo.FullName))
                    return;
            }
            if (!owner.checkIsInFileList(data, wf))
            {
                range.Add(data);
            }
        }
    }

    /// <summary>
    /// Adds the files, then lets the owner run its action on them at once, as when a file is
    /// handed in from the shell menu.
    /// </summary>
    public class FileSelectDoCtrl : FileSelectCtrl
    {
        public FileSelectDoCtrl(IFileSelectOwner o, string[] selectFiles, ObjectListView olv)
            : base(o, selectFiles, olv)
        {
        }

        protected override void afterAdd()
        {
            owner.ownerDoing();
        }
    }
}
