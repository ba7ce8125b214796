using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using LorviTo.FileOP;
using Microsoft.Win32;

namespace LorviTo.ContextMenu
{
    [ComImport]
    [Guid("000214E8-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellExtInit
    {
        [PreserveSig]
        int Initialize(IntPtr pidlFolder, IDataObject pDataObj, IntPtr hKeyProgID);
    }

    [ComImport]
    [Guid("000214E4-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IContextMenu
    {
        [PreserveSig]
        int QueryContextMenu(IntPtr hMenu, uint iMenu, uint idCmdFirst, uint idCmdLast, uint uFlags);

        [PreserveSig]
        int InvokeCommand(IntPtr pici);

        [PreserveSig]
        int GetCommandString(UIntPtr idCmd, uint uFlags, IntPtr pReserved, StringBuilder pszName, uint cchMax);
    }

    /// <summary>
    /// The right-click menu of files and folders ("BelroVio" under *, Directory and Folder
    /// \shellex\ContextMenuHandlers). Explorer hands it the selection (Initialize), lets it add its
    /// items (QueryContextMenu) and runs the chosen one (InvokeCommand, by item or by verb). Which
    /// items it offers for a selection is what DSUI answers through D_InterfaceBroker.DS_Can*;
    /// the work is ActionHandler's.
    /// </summary>
    [ComVisible(true)]
    [Guid("97189845-0001-0001-0001-886423509525")]
    public class WjfsContextMenu : IShellExtInit, IContextMenu
    {
        const int S_OK = 0;
        const int E_FAIL = unchecked((int)0x80004005);
        const int E_INVALIDARG = unchecked((int)0x80070057);
        const short CF_HDROP = 15;
        const uint CMF_DEFAULTONLY = 0x00000001;
        const uint CMF_EXTENDEDVERBS = 0x00000100;
        const uint MF_BYPOSITION = 0x00000400;
        const uint MF_STRING = 0x00000000;
        const uint MF_POPUP = 0x00000010;
        const uint MF_SEPARATOR = 0x00000800;
        const uint GCS_VERBW = 0x00000004;
        const uint GCS_HELPTEXTW = 0x00000005;
        const string HANDLER_NAME = "BelroVio";

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "DragQueryFileW")]
        static extern uint DragQueryFile(IntPtr hDrop, uint iFile, StringBuilder lpszFile, int cch);

        /// <summary>
        /// STGMEDIUM as the system lays it out (Mono's ComTypes.STGMEDIUM puts its fields in
        /// another order).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct NativeStgMedium
        {
            public TYMED tymed;
            public IntPtr unionmember;
            public IntPtr pUnkForRelease;
        }

        [DllImport("ole32.dll")]
        static extern void ReleaseStgMedium(ref NativeStgMedium pmedium);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "InsertMenuW")]
        static extern bool InsertMenu(IntPtr hMenu, uint uPosition, uint uFlags, UIntPtr uIDNewItem, string lpNewItem);

        [DllImport("user32.dll")]
        static extern IntPtr CreatePopupMenu();

        [StructLayout(LayoutKind.Sequential)]
        struct CMINVOKECOMMANDINFO
        {
            public int cbSize;
            public int fMask;
            public IntPtr hwnd;
            public IntPtr lpVerb;
            public IntPtr lpParameters;
            public IntPtr lpDirectory;
            public int nShow;
            public int dwHotKey;
            public IntPtr hIcon;
        }

        delegate void FilesAction(string[] files);

        /// <summary>
        /// One item: its verb, its text, what it does with the selection, and whether the
        /// selection is offered it.
        /// </summary>
        class MenuItem
        {
            public string Verb;
            public string Text;
            public FilesAction Action;
            public bool Offered;

            public MenuItem(string verb, string text, FilesAction action, bool offered)
            {
                Verb = verb;
                Text = text;
                Action = action;
                Offered = offered;
            }
        }

        string[] mFiles = new string[0];
        bool mDebugMode = false;
        List<MenuItem> mItems = new List<MenuItem>();

        public int Initialize(IntPtr pidlFolder, IDataObject pDataObj, IntPtr hKeyProgID)
        {
            if (pDataObj == null)
                return E_INVALIDARG;
            try
            {
                FORMATETC fmt = new FORMATETC();
                fmt.cfFormat = CF_HDROP;
                fmt.dwAspect = DVASPECT.DVASPECT_CONTENT;
                fmt.lindex = -1;
                fmt.tymed = TYMED.TYMED_HGLOBAL;
                STGMEDIUM stg;
                pDataObj.GetData(ref fmt, out stg);
                try
                {
                    uint count = DragQueryFile(stg.unionmember, 0xFFFFFFFF, null, 0);
                    List<string> files = new List<string>();
                    for (uint i = 0; i < count; i++)
                    {
                        StringBuilder name = new StringBuilder(260);
                        DragQueryFile(stg.unionmember, i, name, name.Capacity);
                        files.Add(name.ToString());
                    }
                    mFiles = files.ToArray();
                }
                finally
                {
                    NativeStgMedium medium = new NativeStgMedium();
                    medium.tymed = stg.tymed;
                    medium.unionmember = stg.unionmember;
                    medium.pUnkForRelease = (stg.pUnkForRelease == null) ? IntPtr.Zero : Marshal.GetIUnknownForObject(stg.pUnkForRelease);
                    ReleaseStgMedium(ref medium);
                }
                return S_OK;
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return E_FAIL;
            }
        }

        /// <summary>
        /// Every item the handler has, each marked with whether the selection is offered it; the
        /// selection is judged by its first entry: a folder, a secured file or a plain file.
        /// </summary>
        List<MenuItem> BuildItems()
        {
            WjfsContextMenuLang lang = new WjfsContextMenuLang();
            List<MenuItem> items = new List<MenuItem>();
            string path = (mFiles.Length == 0) ? null : mFiles[0];
            bool any = (path != null);
            bool is_dir = any && Directory.Exists(path);
            bool is_secu = any && !is_dir && DSCoreAPI.IsSecuFile(path);

            items.Add(new MenuItem("open", lang.OpenSecuFile, ActionHandler.OpenFiles, is_secu));
            items.Add(new MenuItem("encrypt", is_dir ? lang.EncryptFolder : lang.EncryptFile, ActionHandler.EncryptFiles,
                any && !is_secu && D_InterfaceBroker.DS_CanEncryptFile(path)));
            items.Add(new MenuItem("decrypt", is_dir ? lang.DecryptFolder : lang.DecryptFile, ActionHandler.DecryptFiles,
                (is_dir || is_secu) && D_InterfaceBroker.DS_CanDecryptFile(path)));
            items.Add(new MenuItem("requestdecrypt", lang.RequestDecryptFile, ActionHandler.RequestDecryptFiles,
                is_secu && D_InterfaceBroker.DS_CanRequestDecryptFile(path)));
            items.Add(new MenuItem("authorize", lang.AuthorizeFile, ActionHandler.AuthorizeFiles,
                is_secu && D_InterfaceBroker.DS_CanAuthorizeFile(path)));
            items.Add(new MenuItem("outofvault", lang.RequestOutofVault, ActionHandler.OutofVault,
                any && D_InterfaceBroker.DS_CanOutofVault(path)));
            items.Add(new MenuItem("outofvaultdecrypt", lang.RequestOutofVaultDecrypt, ActionHandler.OutofVaultDecrypt,
                any && D_InterfaceBroker.DS_CanOutofVaultDecrypt(path)));
            items.Add(new MenuItem("restore", lang.RestoreFile, ActionHandler.RestoreFiles,
                any && !is_dir && D_InterfaceBroker.DS_CanRestoreFile(path)));
            items.Add(new MenuItem("compress", lang.CompressFiles, ActionHandler.CompressFiles,
                any && D_InterfaceBroker.DS_CanCompressFile(path)));
            items.Add(new MenuItem("changekey", lang.ChangeKey, ActionHandler.ChangeKey,
                any && D_InterfaceBroker.DS_CanChangeKey()));
            items.Add(new MenuItem("property", lang.DocumentProperty, PropertyFiles, is_secu));
            if (any && !is_dir && D_InterfaceBroker.DS_CanSecurityLevel(path))
            {
                SecurityLevelList list = SecurityLevelList.GetInstance();
                for (int i = 0; i < list.Count; i++)
                {
                    SecurityLevel level = list[i];
                    items.Add(new MenuItem("securitylevel" + level.Level, level.Name, delegate(string[] files) { level.ProcessFiles(files); }, true));
                }
            }
            return items;
        }

        void PropertyFiles(string[] files)
        {
            System.Drawing.Point p = System.Windows.Forms.Cursor.Position;
            ActionHandler.PropertyFiles(files, p.X, p.Y, mDebugMode);
        }

        public int QueryContextMenu(IntPtr hMenu, uint iMenu, uint idCmdFirst, uint idCmdLast, uint uFlags)
        {
            if ((uFlags & CMF_DEFAULTONLY) != 0)
                return S_OK;
            try
            {
                // Shift+right-click (extended verbs) opens the property page in debug mode.
                mDebugMode = (uFlags & CMF_EXTENDEDVERBS) != 0;
                mItems = BuildItems().FindAll(delegate(MenuItem item) { return item.Offered; });

                uint pos = iMenu;
                uint id = idCmdFirst;
                IntPtr levels = IntPtr.Zero;
                if (mItems.Count == 0)
                    return S_OK;
                InsertMenu(hMenu, pos++, MF_BYPOSITION | MF_SEPARATOR, UIntPtr.Zero, null);
                foreach (MenuItem item in mItems)
                {
                    if (item.Verb.StartsWith("securitylevel"))
                    {
                        if (levels == IntPtr.Zero)
                            levels = CreatePopupMenu();
                        InsertMenu(levels, uint.MaxValue, MF_BYPOSITION | MF_STRING, new UIntPtr(id++), item.Text);
                    }
                    else
                    {
                        InsertMenu(hMenu, pos++, MF_BYPOSITION | MF_STRING, new UIntPtr(id++), item.Text);
                    }
                }
                if (levels != IntPtr.Zero)
                    InsertMenu(hMenu, pos++, MF_BYPOSITION | MF_POPUP, new UIntPtr((ulong)levels.ToInt64()), new WjfsContextMenuLang().SecurityLevel);
                InsertMenu(hMenu, pos++, MF_BYPOSITION | MF_SEPARATOR, UIntPtr.Zero, null);
                // The result's code is how many command ids the handler used.
                return (int)(id - idCmdFirst);
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return S_OK;
            }
        }

        /// <summary>
        /// The item of a command: an offset into the items added last, or a verb of the handler
        /// (as ShellExecute names one).
        /// </summary>
        MenuItem FindItem(IntPtr lpVerb)
        {
            long verb = lpVerb.ToInt64();
            if ((verb >> 16) == 0)
                return (verb < mItems.Count) ? mItems[(int)verb] : null;

            string name = Marshal.PtrToStringAnsi(lpVerb);
            return BuildItems().Find(delegate(MenuItem item) { return item.Verb == name; });
        }

        public int InvokeCommand(IntPtr pici)
        {
            try
            {
                CMINVOKECOMMANDINFO info = (CMINVOKECOMMANDINFO)Marshal.PtrToStructure(pici, typeof(CMINVOKECOMMANDINFO));
                MenuItem item = FindItem(info.lpVerb);
                if (item == null)
                    return E_INVALIDARG;
                DebugMgr.Info("[WjfsContextMenu] {0} {1}", item.Verb, string.Join(" | ", mFiles));
                item.Action(mFiles);
                return S_OK;
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return E_FAIL;
            }
        }

        /// <summary>
        /// The verb or the text (help text) of an item added last, as wide characters.
        /// </summary>
        public int GetCommandString(UIntPtr idCmd, uint uFlags, IntPtr pReserved, StringBuilder pszName, uint cchMax)
        {
            ulong id = idCmd.ToUInt64();
            if (id >= (ulong)mItems.Count)
                return E_INVALIDARG;
            if (uFlags == GCS_VERBW)
                pszName.Append(mItems[(int)id].Verb);
            else if (uFlags == GCS_HELPTEXTW)
                pszName.Append(mItems[(int)id].Text);
            else
                return E_INVALIDARG;
            return S_OK;
        }

        #region 註冊與反註冊
        static readonly string[] HANDLER_KEYS = {
            @"*\shellex\ContextMenuHandlers\" + HANDLER_NAME,
            @"Directory\shellex\ContextMenuHandlers\" + HANDLER_NAME,
            @"Folder\shellex\ContextMenuHandlers\" + HANDLER_NAME
        };

        [ComRegisterFunction]
        public static void Register(Type t)
        {
            System.Console.WriteLine("[安裝]" + t.GUID.ToString("B").ToUpper() + " " + t.Name);
            foreach (string name in HANDLER_KEYS)
            {
                try
                {
                    RegistryKey key = Registry.ClassesRoot.CreateSubKey(name);
                    key.SetValue(string.Empty, t.GUID.ToString("B").ToUpper());
                    key.Close();
                }
                catch (Exception ex)
                {
                    DebugMgr.Error(ex);
                }
            }
        }

        [ComUnregisterFunction]
        public static void Unregister(Type t)
        {
            System.Console.WriteLine("[移除]" + t.GUID.ToString("B").ToUpper() + " " + t.Name);
            foreach (string name in HANDLER_KEYS)
            {
                try
                {
                    Registry.ClassesRoot.DeleteSubKeyTree(name);
                }
                catch (Exception ex)
                {
                    DebugMgr.Error(ex);
                }
            }
        }
        #endregion
    }
}
