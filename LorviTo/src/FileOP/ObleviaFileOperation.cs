/*
 * Wraps the shell's own IFileOperation object as a COM-visible IFileOperation so that copy and
 * move requests can be screened before they are queued. The constructor creates the real object
 * and advises it with an ObleviaFileOperationProgressSink. The caller's sink is handed to that
 * wrapper sink instead of being advised directly. MoveItem and CopyItem drop items whose source is
 * a vault path when the destination is not, and the batch calls are split into single items so
 * each one passes that check. PerformOperations and Unadvise show any cancel message the wrapper
 * sink recorded, and Dispose releases the real object.
 */
using System;
using System.IO;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Runtime.InteropServices;
using DSAPI;


namespace LorviTo.FileOP
{
    /// <summary>
    /// The fixed GUID and ComVisible attribute let the shell create this class in place of its own
    /// file operation object.
    /// </summary>
    [Guid("97189845-0001-0003-0001-886423509525")]
    [ComVisible(true)]
    public class ObleviaFileOperation : IFileOperation, IDisposable
    {
        /// <summary>
        /// The shell's standard FileOperation class id; every instance of this wrapper creates one
        /// object of that class.
        /// </summary>
        static readonly Guid CLSID_FileOperation = new Guid("3ad05575-8857-4850-9277-11b85bdb8e09");

        static readonly Type FileOperationType = Type.GetTypeFromCLSID(CLSID_FileOperation);

        // real file operation, every call is forwarded to it
        IFileOperation mRealFileOP;
        /// <summary>
        /// Wrapper sink advised on the real object for its whole life; the caller's sink only
        /// reaches the real object through it.
        /// </summary>
        ObleviaFileOperationProgressSink mMySink;
        /// <summary>
        /// Cookie from the constructor's Advise call; it is returned to callers of Advise and later
        /// used by Dispose to unadvise.
        /// </summary>
        uint mAdviseId;

        public ObleviaFileOperation()
        {
            DebugMgr.Info("[ObleviaFileOperation]建構");
            
            // The real object must exist before Advise below, and every forwarding member assumes
            // mRealFileOP is non-null until Dispose.
            mRealFileOP = (IFileOperation)Activator.CreateInstance(FileOperationType);
            mMySink = new ObleviaFileOperationProgressSink();

            mAdviseId = mRealFileOP.Advise(mMySink);
        }





        #region IFileOperation Members
        public uint Advise(IFileOperationProgressSink pfops)
        {
            DebugMgr.Warning("Advise()");

            // The caller's sink is not advised on the real object. It is stored in the wrapper
            // sink, and the constructor's cookie is returned, so a later Unadvise with that cookie
            // removes the wrapper sink itself.
            mMySink.SetRealSink(pfops);

            return mAdviseId;
        }

        public void Unadvise(uint dwCookie)
        {
            DebugMgr.Warning("Unadvise()");
            // A message the wrapper sink left after a cancelled item is shown once here and then
            // cleared, so PerformOperations or a later Unadvise does not show it again.
            if (mMySink.CancelMsg != null)
            {
                LorviTo.Tools.DSMessageBox.Show(mMySink.CancelMsg, "D-Security");
                mMySink.CancelMsg = null;
            }

            mRealFileOP.Unadvise(dwCookie);
        }

        public void SetOperationFlags(FileOperationFlags dwOperationFlags)
        {
            mRealFileOP.SetOperationFlags(dwOperationFlags);
        }

        public void SetProgressMessage(string pszMessage)
        {
            mRealFileOP.SetProgressMessage(pszMessage);
        }

        public void SetProgressDialog(object popd)
        {
            mRealFileOP.SetProgressDialog(popd);
        }

        public void SetProperties(object pproparray)
        {
            mRealFileOP.SetProperties(pproparray);
        }

        public void SetOwnerWindow(UInt32 hwndParent)
        {
            mRealFileOP.SetOwnerWindow(hwndParent);
        }

        public void ApplyPropertiesToItem(IShellItem psiItem)
        {
            mRealFileOP.ApplyPropertiesToItem(psiItem);
        }

        public void ApplyPropertiesToItems(object punkItems)
        {
            mRealFileOP.ApplyPropertiesToItems(punkItems);
        }

        public void RenameItem(IShellItem psiItem, string pszNewName, IFileOperationProgressSink pfopsItem)
        {
            mRealFileOP.RenameItem(psiItem, pszNewName, pfopsItem);
        }

        public void RenameItems(object pUnkItems, string pszNewName)
        {
            mRealFileOP.RenameItems(pUnkItems, pszNewName);
        }

        public static string GetFileName(IShellItem item)
        {
            IntPtr pidl = IntPtr.Zero;
            // Get the name. Items without a file system path give null.
            try
            {
                // FILESYSPATH makes the shell allocate the string with CoTaskMemAlloc, which is
                // why it is freed with FreeCoTaskMem right after being copied into a managed
                // string.
                item.GetDisplayName(SIGDN.FILESYSPATH, out pidl);
            }
            catch (Exception)
            {
                return null;
            }
            string filePath = Marshal.PtrToStringAuto(pidl);
            Marshal.FreeCoTaskMem(pidl);
            return filePath;
        }

        public void MoveItem(IShellItem psiItem, IShellItem psiDestinationFolder, string pszNewName, IFileOperationProgressSink pfopsItem)
        {
            string filePath = GetFileName(psiDestinationFolder);

            string source = GetFileName(psiItem);

            // skip vault path
            if (source != null && Vault.IsVaultPath(source) && (filePath == null || !Vault.IsVaultPath(filePath)))
            {
                DebugMgr.Trace("{0} to {1}IsVaultPath 路徑，不處理", source, filePath);
                return;
            }
            mRealFileOP.MoveItem(psiItem, psiDestinationFolder, pszNewName, pfopsItem);
        }

        [DllImport("shell32.dll")]
        static extern int SHCreateShellItemArrayFromDataObject(System.Runtime.InteropServices.ComTypes.IDataObject pdo, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IShellItemArray ppv);

        /// <summary>
        /// The items of a batch, which the shell hands over as an IShellItemArray, an IDataObject
        /// or an IEnumShellItems; null for any other form.
        /// </summary>
        static List<IShellItem> GetItems(IntPtr punkItems)
        {
            // The batch is tried first as an IShellItemArray. An IDataObject is converted into
            // one, and an IEnumShellItems is used directly. Any other object leaves e null.
            object items = Marshal.GetObjectForIUnknown(punkItems);
            IShellItemArray array = items as IShellItemArray;
            if (array == null && items is System.Runtime.InteropServices.ComTypes.IDataObject)
                SHCreateShellItemArrayFromDataObject((System.Runtime.InteropServices.ComTypes.IDataObject)items, typeof(IShellItemArray).GUID, out array);
            IEnumShellItems e = items as IEnumShellItems;
            if (array != null)
                array.EnumItems(out e);
            if (e == null)
                return null;
            List<IShellItem> list = new List<IShellItem>();
            IShellItem item;
            uint fetched;
            // Next returns S_OK (0) with one item per call; the loop stops at the end of the
            // enumeration or on any failure, and an empty batch gives an empty list.
            while (e.Next(1, out item, out fetched) == 0 && fetched == 1)
                list.Add(item);
            return list;
        }

        public void MoveItems(System.IntPtr punkItems, IShellItem psiDestinationFolder)
        {
            // Each item goes through MoveItem and its vault check.
            List<IShellItem> items = GetItems(punkItems);
            // Only a batch in an unrecognised form is forwarded whole, without the vault check; an
            // empty list queues nothing.
            if (items == null)
                mRealFileOP.MoveItems(punkItems, psiDestinationFolder);
            else
                items.ForEach(item => MoveItem(item, psiDestinationFolder, null, null));
        }

        public void CopyItem(IShellItem psiItem, IShellItem psiDestinationFolder, string pszCopyName, IFileOperationProgressSink pfopsItem)
        {
            string filePath = GetFileName(psiDestinationFolder);

            string source = GetFileName(psiItem);



            // skip vault path
            if (source != null && Vault.IsVaultPath(source) && (filePath == null || !Vault.IsVaultPath(filePath)))
            {
                DebugMgr.Trace("{0} to {1}IsVaultPath 路徑，不處理", source, filePath);
                return;
            }

            mRealFileOP.CopyItem(psiItem, psiDestinationFolder, pszCopyName, pfopsItem);
        }

        public void CopyItems(System.IntPtr punkItems, IShellItem psiDestinationFolder)
        {
            // The destination path is resolved but not used. Each item goes through CopyItem and
            // its vault check.
            GetFileName(psiDestinationFolder);

            List<IShellItem> items = GetItems(punkItems);
            if (items == null)
                mRealFileOP.CopyItems(punkItems, psiDestinationFolder);
            else
                items.ForEach(item => CopyItem(item, psiDestinationFolder, null, null));
        }

        public void DeleteItem(IShellItem psiItem, IFileOperationProgressSink pfopsItem)
        {
            mRealFileOP.DeleteItem(psiItem, pfopsItem);
        }

        public void DeleteItems(System.IntPtr punkItems)
        {
            try
            {


                // Failures from the real object are logged and swallowed, so the caller never sees
                // an error here.
                mRealFileOP.DeleteItems(punkItems);
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
            }
        }

        public void NewItem(IShellItem psiDestinationFolder, FileAttributes dwFileAttributes, string pszName, string pszTemplateName, IFileOperationProgressSink pfopsItem)
        {
            mRealFileOP.NewItem(psiDestinationFolder, dwFileAttributes, pszName, pszTemplateName, pfopsItem);
        }

        public void PerformOperations()
        {
            try
            {
                // The wrapper sink can cancel single items, and the real object then reports an
                // error that is caught below instead of reaching the caller.
                mRealFileOP.PerformOperations();
            }
            catch (Exception ex)
            {
                if (mMySink.CancelMsg != null)
                {
                    // A message containing the vault-protection text for the current locale goes
                    // to the taskbar message channel; any other cancel message gets a message box.
                    // Clearing it afterwards keeps Unadvise from showing it a second time.
                    if (mMySink.CancelMsg.Contains(LorviTo.OverlayIcon.Constants.MSG_VAULT_PROTECTION[DSRuntime.LocaleId]))
                    {
                        DebugMgr.Info("保密櫃保護中，或洽系統管理員。");
                        LorviTo.ContextMenu.D_InterfaceBroker.DS_SendTaskbarMsg(mMySink.CancelMsg);
                    }
                    else
                    {
                        LorviTo.Tools.DSMessageBox.Show(mMySink.CancelMsg, "D-Security");
                    }
                    mMySink.CancelMsg = null;
                }

                DebugMgr.Error(ex);
            }
        }

        public void GetAnyOperationsAborted([MarshalAs(UnmanagedType.Bool)] out bool result)
        {
            DebugMgr.Info("call GetAnyOperationsAborted()");
            mRealFileOP.GetAnyOperationsAborted(out result);
            // The real object is still queried, but its answer is overwritten, so callers always
            // see true.
            result = true;
        }


        #endregion

        #region Register as a COM component
        [ComRegisterFunction]
        public static void Register(Type t)
        {
            try
            {
                // Prints the class id in braces and upper case, for example {97189845-...}, with
                // the type name when the assembly is registered for COM.
                Console.WriteLine("[安裝]" + t.GUID.ToString("B").ToUpper() + " " +  t.Name);

            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }

        [ComUnregisterFunction]
        public static void Unregister(Type t)
        {
            try
            {
                Console.WriteLine("[移除]" + t.GUID.ToString("B").ToUpper() + " " + t.Name);

            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }
        #endregion

        // Flag to check if Dispose() was already called for this instance
        private bool dispose = false;


        public void Dispose()
        {
            DebugMgr.Info("[{0}]Dispose IFileOperation", DateTime.Now.ToString());
            if (mRealFileOP != null)
            {
                // Unadvise and FinalReleaseComObject drop the wrapper sink and every
                // runtime-callable-wrapper reference. Setting the field to null makes a second
                // Dispose, or the finalizer after Dispose, skip this block.
                mRealFileOP.Unadvise(mAdviseId);
                Marshal.FinalReleaseComObject(mRealFileOP);
                mRealFileOP = null;
            }

            dispose = true;

        }


        ~ObleviaFileOperation()
        {
            try
            {
                // An exception thrown on the finalizer thread would end the process, so any
                // failure while releasing the COM object is only logged.
                if (!dispose)
                    Dispose();
            }
            catch (Exception ex)
            {
                DebugMgr.Error(ex);
            }
        }



    }

}
