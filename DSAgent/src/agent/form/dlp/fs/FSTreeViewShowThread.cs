/*
 * Opens the server file-tree window from a worker thread and uploads dropped local files and
 * folders into that tree. FSTreeViewShowThread builds an FSTreeView2 on a new thread from the
 * agent's server address and paths, then has the main form run Show through BeginInvoke.
 * UploadCtrl splits dropped paths into files and folders. Files go into the target folder, or into
 * the parent folder when the target is a file. Folders are recreated on the server one level at a
 * time before their contents are uploaded, and the affected tree node is refreshed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.form.dlp;
using BrightIdeasSoftware;
using System.IO;

namespace DSAgent.com.lanmeno.dsclient.agent.form.dlp.fs
{
    public class FSTreeViewShowThread
    {
        /// <summary>
        /// Replaced on every startThread call, so earlier threads are no longer referenced here.
        /// </summary>
        private Thread thread;

        public void startThread()
        {
            thread = new Thread(new ThreadStart(this.run));
            thread.Start(); 
        }

        public void run()
        {
            // The window is built on this worker thread; only the Show call is passed to the main
            // form.
            FSTreeView2 ui = new FSTreeView2();

            AgentMgr agentMgr = AgentMgr.getInstance();

            ui.initForm(agentMgr.getDLP_IP(),
               agentMgr.getDLP_Port(),
               agentMgr.getDLP_WebPath(),
               agentMgr.getDLP_UploadPath() );
            myDelegate md = new myDelegate(ui.Show);
            // BeginInvoke queues Show onto the main form's thread and returns without waiting, so
            // this worker thread ends right after.
            GUICtrl.getInstance().mainForm.BeginInvoke(md); //invoke something else thread, and then call the Show - showWindow ( new thread )
        }

        // Define the delegate
        public delegate void myDelegate();
    }

    // treelistview-tree's control.
    public class UploadCtrl
    {
        /// <summary>
        /// Supplies the server ip, port and web paths for every upload call, plus the tree list
        /// that gets refreshed.
        /// </summary>
        FSTreeView2 treeView = null;
        
        public UploadCtrl(FSTreeView2 view)
        {
            this.treeView = view;
        }

        public void uploadFile(OLVListItem targetItem, String[] strAry)
        {
            DLPFileSystemInfo treeViewItem = targetItem.RowObject as DLPFileSystemInfo;

            List<string> fileList = new List<string>();
            List<DirectoryInfo> dirList = new List<DirectoryInfo>();

           foreach (string s in strAry )
           {
               try
               {
                   // GetAttributes throws for missing or unreadable paths, and the catch skips
                   // those entries so the rest of the drop still uploads.
                   if ((File.GetAttributes(s) & FileAttributes.Directory) == FileAttributes.Directory )
                   {
                       // if folder
                       dirList.Add(new DirectoryInfo(s) );
                   }
                   else
                   {
                       fileList.Add(s);
                   }
               }
               catch ( Exception )
               {
                   // failed to access folder
                   // maybe loses the access right of folder
               }
           }

           // Dropping onto a folder uploads into it; dropping onto a file uploads into that file's
           // parent folder.
           if (fileList.Count > 0)
           {
               if ( treeViewItem.IsDirectory ){
                   uploadFileToDir(targetItem, fileList.ToArray());
               }else{
                   uploadFileToFile(targetItem, fileList.ToArray());
               }
           }

           if (dirList.Count > 0)
           {
               uploadDir(targetItem, dirList);
           }

           // Clears the tree selection after both the file and folder uploads are done.
           this.treeView.treeListView.SelectedIndex = -1;
        }

        public void uploadFileToDir(OLVListItem targetItem, String[] strAry)
        {
            DLPFileSystemInfo treeViewItem = targetItem.RowObject as DLPFileSystemInfo;

            ClientStub_CSharp.com.lanmeno.clientstub.server.FSUploadFileAPI.UploadFilesToDirWithUI(
                this.treeView.ip, this.treeView.port,
                this.treeView.webPath, this.treeView.uploadWebPath, strAry, treeViewItem.FullName, this.treeView);
            // Refreshes the target folder node so the new files appear under it.
            treeView.treeListView.RefreshObject(targetItem.RowObject);
        }

        public void uploadFileToFile(OLVListItem targetItem, String[] strAry)
        {
            DLPFileSystemInfo treeViewItem = targetItem.RowObject as DLPFileSystemInfo;

            ClientStub_CSharp.com.lanmeno.clientstub.server.FSUploadFileAPI.UploadFilesToDirWithUI(
                this.treeView.ip, this.treeView.port,
                this.treeView.webPath, this.treeView.uploadWebPath, strAry, treeViewItem.Parent.FullName, this.treeView);
            // The files landed in the parent folder, so the parent node is refreshed instead of
            // the file node.
            treeView.treeListView.RefreshObject(treeViewItem.Parent);
        }

        public void uploadDir(OLVListItem targetItem, List<DirectoryInfo> dirList)
        {
            DLPFileSystemInfo treeViewItem = targetItem.RowObject as DLPFileSystemInfo;

            DLPFileSystemInfo installTarget = treeViewItem;
            // Folders dropped onto a file are created beside it, in its parent folder.
            if (!treeViewItem.IsDirectory) installTarget = treeViewItem.Parent;

            foreach (DirectoryInfo dir in dirList)
            {
                uploadDir(installTarget.FullName, dir);
            }

            treeView.treeListView.RefreshObject(installTarget);
        }

        public void uploadDir(OLVListItem targetItem, DirectoryInfo dir)
        {
            DLPFileSystemInfo treeViewItem = targetItem.RowObject as DLPFileSystemInfo;

            DLPFileSystemInfo installTarget = treeViewItem;
            if (!treeViewItem.IsDirectory) installTarget = treeViewItem.Parent;

            uploadDir(installTarget.FullName, dir);

            treeView.treeListView.RefreshObject(installTarget);
        }

        public void uploadDir(String fullPath, DirectoryInfo dir)
        {
            String dirName = dir.Name;

            // Asks the server to create dirName under fullPath; the newPath it returns becomes the
            // target for this folder's contents.
            ClientStub_CSharp.com.lanmeno.clientstub.server.FSMakePathAPI makePathApi = new ClientStub_CSharp.com.lanmeno.clientstub.server.FSMakePathAPI(treeView.ip, treeView.port, treeView.webPath, fullPath, dirName);
            makePathApi.doPost();
            String uploadPath = makePathApi.newPath;

            // upload files
            FileInfo[] fileAry = dir.GetFiles();
            // Files at this level are uploaded first, then subfolders recurse, so each server
            // folder exists before anything goes into it: dropping A that holds a.txt and B/b.txt
            // makes A, uploads a.txt, makes A/B, then uploads b.txt.
            uploadFiles(uploadPath, fileAry);

            // loop for upload files
            foreach (DirectoryInfo d in dir.GetDirectories())
            {
                // Recursion depth matches how deeply the local folders are nested.
                uploadDir(uploadPath, d);
            }
        }

        public void uploadFiles(String fullPath, FileInfo[] files)
        {
            // Turns FileInfo entries into full local paths; an empty folder yields an empty array,
            // and it is still passed to the upload call.
            String[] fileFullNameAry = new String[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
               fileFullNameAry[i] = files[i].FullName;
            }

            ClientStub_CSharp.com.lanmeno.clientstub.server.FSUploadFileAPI.UploadFilesToDirWithUI(treeView.ip, treeView.port, 
                treeView.webPath, treeView.uploadWebPath, fileFullNameAry, fullPath, this.treeView);
        }
    }
}
