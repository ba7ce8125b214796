using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using LorviTo.FileOP;

namespace ExplorerHost
{
    /// <summary>
    /// Stand-in for the shell's item of a file-system path (what SHCreateItemFromParsingName
    /// gives): its path and whether it is a folder. The path is handed out in the platform's
    /// string form for the caller to free with CoTaskMemFree.
    /// </summary>
    [ComVisible(true)]
    class ShellItem : IShellItem
    {
        const uint SFGAO_FOLDER = 0x20000000;
        public readonly string Path;

        public ShellItem(string path)
        {
            Path = path;
        }

        public void GetDisplayName(SIGDN sigdnName, out IntPtr ppszName)
        {
            ppszName = Marshal.StringToCoTaskMemAuto(Path);
        }

        public void GetAttributes(uint sfgaoMask, out uint psfgaoAttribs)
        {
            psfgaoAttribs = (Directory.Exists(Path) ? SFGAO_FOLDER : 0) & sfgaoMask;
        }

        public void BindToHandler(IntPtr pbc, Guid bhid, Guid riid, out IntPtr ppv) { throw new NotImplementedException(); }
        public void GetParent(out IShellItem ppsi) { throw new NotImplementedException(); }
        public void Compare(IShellItem psi, uint hint, out int piOrder) { throw new NotImplementedException(); }
    }

    [ComImport]
    [Guid("00000001-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IClassFactory
    {
        void CreateInstance([MarshalAs(UnmanagedType.IUnknown)] object pUnkOuter, ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppvObject);
        void LockServer(bool fLock);
    }

    /// <summary>
    /// Stand-in for the shell's FileOperation object (CLSID_FileOperation), which the extension's
    /// proxy creates and forwards to: it queues copies and deletes, and PerformOperations carries
    /// them out on the files, telling every advised sink before (Pre*) and after (Post*) each item.
    /// A sink that refuses an item (fails its Pre* call) cancels the operation from that item on;
    /// PerformOperations then fails with that HRESULT and the operation counts as aborted.
    /// </summary>
    [ComVisible(true)]
    class ShellFileOperation : IFileOperation
    {
        static readonly Guid CLSID_FileOperation = new Guid("3ad05575-8857-4850-9277-11b85bdb8e09");

        [DllImport("ole32.dll")]
        static extern int CoRegisterClassObject([MarshalAs(UnmanagedType.LPStruct)] Guid rclsid, [MarshalAs(UnmanagedType.IUnknown)] object pUnk, uint dwClsContext, uint flags, out uint lpdwRegister);

        [ComVisible(true)]
        class Factory : IClassFactory
        {
            public void CreateInstance(object pUnkOuter, ref Guid riid, out object ppvObject)
            {
                ppvObject = new ShellFileOperation();
            }

            public void LockServer(bool fLock)
            {
            }
        }

        /// <summary>
        /// Makes the class known to COM in this process, as the shell's is in Explorer's.
        /// </summary>
        public static int Register(out uint cookie)
        {
            return CoRegisterClassObject(CLSID_FileOperation, new Factory(), 1, 1, out cookie);
        }

        class Operation
        {
            public IShellItem Item;
            public IShellItem Folder;
            public string NewName;
        }

        Dictionary<uint, IFileOperationProgressSink> mSinks = new Dictionary<uint, IFileOperationProgressSink>();
        uint mLastCookie;
        List<Operation> mOperations = new List<Operation>();
        bool mAborted;

        static string PathOf(IShellItem item)
        {
            IntPtr p;
            item.GetDisplayName(SIGDN.FILESYSPATH, out p);
            string path = Marshal.PtrToStringAuto(p);
            Marshal.FreeCoTaskMem(p);
            return path;
        }

        public uint Advise(IFileOperationProgressSink pfops)
        {
            mSinks[++mLastCookie] = pfops;
            return mLastCookie;
        }

        public void Unadvise(uint dwCookie)
        {
            mSinks.Remove(dwCookie);
        }

        public void SetOperationFlags(FileOperationFlags dwOperationFlags)
        {
        }

        public void SetOwnerWindow(uint hwndParent)
        {
        }

        public void CopyItem(IShellItem psiItem, IShellItem psiDestinationFolder, string pszCopyName, IFileOperationProgressSink pfopsItem)
        {
            mOperations.Add(new Operation { Item = psiItem, Folder = psiDestinationFolder, NewName = pszCopyName });
        }

        public void DeleteItem(IShellItem psiItem, IFileOperationProgressSink pfopsItem)
        {
            mOperations.Add(new Operation { Item = psiItem });
        }

        static void CopyTree(string src, string dst)
        {
            if (Directory.Exists(src))
            {
                Directory.CreateDirectory(dst);
                foreach (string f in Directory.GetFileSystemEntries(src))
                    CopyTree(f, dst + "\\" + Path.GetFileName(f));
            }
            else
            {
                File.Copy(src, dst, false);
            }
        }

        public void PerformOperations()
        {
            List<IFileOperationProgressSink> sinks = new List<IFileOperationProgressSink>(mSinks.Values);
            sinks.ForEach(s => s.StartOperations());
            int result = 0;
            foreach (Operation op in mOperations)
            {
                try
                {
                    if (op.Folder != null)
                        sinks.ForEach(s => s.PreCopyItem(0, op.Item, op.Folder, op.NewName));
                    else
                        sinks.ForEach(s => s.PreDeleteItem(0, op.Item));
                }
                catch (Exception e)
                {
                    result = Marshal.GetHRForException(e);
                    mAborted = true;
                    break;
                }

                string src = PathOf(op.Item);
                uint hr = 0;
                IShellItem created = null;
                try
                {
                    if (op.Folder != null)
                    {
                        string dst = PathOf(op.Folder).TrimEnd('\\') + "\\" + (op.NewName ?? Path.GetFileName(src));
                        CopyTree(src, dst);
                        created = new ShellItem(dst);
                    }
                    else if (Directory.Exists(src))
                        Directory.Delete(src, true);
                    else
                        File.Delete(src);
                }
                catch (Exception e)
                {
                    hr = (uint)Marshal.GetHRForException(e);
                }
                if (op.Folder != null)
                    sinks.ForEach(s => s.PostCopyItem(0, op.Item, op.Folder, op.NewName, hr, created));
                else
                    sinks.ForEach(s => s.PostDeleteItem(0, op.Item, hr, null));
            }
            mOperations.Clear();
            sinks.ForEach(s => s.FinishOperations((uint)result));
            if (result != 0)
                throw new COMException("The operation was cancelled", result);
        }

        public void GetAnyOperationsAborted(out bool pfAnyOperationsAborted)
        {
            pfAnyOperationsAborted = mAborted;
        }

        public void SetProgressMessage(string pszMessage) { throw new NotImplementedException(); }
        public void SetProgressDialog(object popd) { throw new NotImplementedException(); }
        public void SetProperties(object pproparray) { throw new NotImplementedException(); }
        public void ApplyPropertiesToItem(IShellItem psiItem) { throw new NotImplementedException(); }
        public void ApplyPropertiesToItems(object punkItems) { throw new NotImplementedException(); }
        public void RenameItem(IShellItem psiItem, string pszNewName, IFileOperationProgressSink pfopsItem) { throw new NotImplementedException(); }
        public void RenameItems(object pUnkItems, string pszNewName) { throw new NotImplementedException(); }
        public void MoveItem(IShellItem psiItem, IShellItem psiDestinationFolder, string pszNewName, IFileOperationProgressSink pfopsItem) { throw new NotImplementedException(); }
        public void MoveItems(IntPtr punkItems, IShellItem psiDestinationFolder) { throw new NotImplementedException(); }
        public void CopyItems(IntPtr punkItems, IShellItem psiDestinationFolder) { throw new NotImplementedException(); }
        public void DeleteItems(IntPtr punkItems) { throw new NotImplementedException(); }
        public void NewItem(IShellItem psiDestinationFolder, FileAttributes dwFileAttributes, string pszName, string pszTemplateName, IFileOperationProgressSink pfopsItem) { throw new NotImplementedException(); }
    }
}
