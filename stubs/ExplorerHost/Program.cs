using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LorviTo.ContextMenu;
using LorviTo.FileOP;
using LorviTo.OverlayIcon;

namespace ExplorerHost
{
    /// <summary>
    /// Plain stand-in for Explorer, the host of the LorviTo shell extension, which can't be had
    /// here. It does Explorer's part and no more: it creates the extension's classes by their COM
    /// class id and calls them as Explorer does (the overlay identifiers' IsMemberOf,
    /// GetOverlayInfo and GetPriority; the context menu's Initialize with the selection,
    /// QueryContextMenu and InvokeCommand; the file operation's CopyItem/DeleteItem and
    /// PerformOperations), printing the answers. The shell's own file operation, which the
    /// extension's wraps, is ShellFileOperation below. After the calls Explorer keeps running
    /// (its message loop, for the windows the extension opens) for the -wait seconds, then prints
    /// the windows that are open and ends.
    /// Windows fills in an environment that Explorer and the extension read: where it is missing
    /// here, USERPROFILE (also spelt UserProfile: Windows ignores the case of the names) is HOME
    /// and windir is C:\Windows. DSHome is %ProgramFiles%\D-Security.
    /// </summary>
    class Program
    {
        static readonly Guid CLSID_WjfsIcon1 = new Guid("97189845-0001-0002-0001-886423509525");
        static readonly Guid CLSID_WjfsIcon2 = new Guid("97189845-0001-0002-0002-886423509525");
        static readonly Guid CLSID_ContextMenu = new Guid("97189845-0001-0001-0001-886423509525");
        static readonly Guid CLSID_FileOperationProxy = new Guid("97189845-0001-0003-0001-886423509525");
        const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;
        const uint CMF_NORMAL = 0;
        const uint MF_BYPOSITION = 0x400;
        const uint MF_POPUP = 0x10;
        const uint MF_SEPARATOR = 0x800;
        const uint GCS_VERBW = 4;

        [DllImport("user32.dll")]
        static extern IntPtr CreatePopupMenu();
        [DllImport("user32.dll")]
        static extern uint GetMenuState(IntPtr hMenu, uint uId, uint uFlags);
        [DllImport("user32.dll")]
        static extern uint GetMenuItemID(IntPtr hMenu, int nPos);
        [DllImport("user32.dll")]
        static extern IntPtr GetSubMenu(IntPtr hMenu, int nPos);
        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetMenuStringW")]
        static extern int GetMenuString(IntPtr hMenu, uint uIDItem, StringBuilder lpString, int cchMax, uint flags);
        [DllImport("user32.dll")]
        static extern bool DestroyMenu(IntPtr hMenu);

        static int Main(string[] args)
        {
            int wait = 0;
            List<string> rest = new List<string>(args);
            if (rest.Count >= 2 && rest[0] == "-wait")
            {
                wait = Convert.ToInt32(rest[1]);
                rest.RemoveRange(0, 2);
            }
            if (rest.Count < 2)
            {
                Console.WriteLine("explorer.exe [-wait <seconds>] overlay <path>...");
                Console.WriteLine("explorer.exe [-wait <seconds>] menu <path>...");
                Console.WriteLine("explorer.exe [-wait <seconds>] invoke <verb|index> <path>...");
                Console.WriteLine("explorer.exe [-wait <seconds>] copy <folder> <path>...");
                Console.WriteLine("explorer.exe [-wait <seconds>] delete <path>...");
                return 1;
            }
            SetDefault("USERPROFILE", Environment.GetEnvironmentVariable("HOME"));
            // Windows' names of variables ignore case; here the spellings the extension reads are
            // each set.
            SetDefault("UserProfile", Environment.GetEnvironmentVariable("USERPROFILE"));
            SetDefault("windir", @"C:\Windows");

            string command = rest[0];
            rest.RemoveAt(0);
            try
            {
                switch (command)
                {
                    case "overlay":
                        Overlay(rest);
                        break;
                    case "menu":
                        Menu(rest);
                        break;
                    case "invoke":
                        Invoke(rest[0], rest.GetRange(1, rest.Count - 1));
                        break;
                    case "copy":
                        FileOperation(rest.GetRange(1, rest.Count - 1), rest[0]);
                        break;
                    case "delete":
                        FileOperation(rest, null);
                        break;
                    default:
                        Console.WriteLine("unknown command {0}", command);
                        return 1;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("EXPLORER-ERROR {0}", e);
                return 2;
            }
            RunFor(wait);
            return 0;
        }

        static void SetDefault(string name, string value)
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)))
                Environment.SetEnvironmentVariable(name, value);
        }

        /// <summary>
        /// An object of the extension by its class id (as COM finds the class of a registered
        /// .NET server in its assembly).
        /// </summary>
        static object CreateByClsid(Guid clsid)
        {
            foreach (Type t in typeof(IFileOperation).Assembly.GetTypes())
            {
                if (t.IsClass && t.GUID == clsid && Attribute.IsDefined(t, typeof(GuidAttribute)))
                    return Activator.CreateInstance(t);
            }
            throw new COMException("Class not registered " + clsid.ToString("B"), unchecked((int)0x80040154));
        }

        static void Overlay(List<string> paths)
        {
            foreach (Guid clsid in new Guid[] { CLSID_WjfsIcon1, CLSID_WjfsIcon2 })
            {
                IShellIconOverlayIdentifier id = (IShellIconOverlayIdentifier)CreateByClsid(clsid);
                string name = (clsid == CLSID_WjfsIcon1) ? "WjfsIcon1" : "WjfsIcon2";
                IntPtr buffer = Marshal.AllocHGlobal(260 * 2);
                int index;
                uint flags;
                int hr = id.GetOverlayInfo(buffer, 260, out index, out flags);
                Console.WriteLine("GetOverlayInfo {0} = {1} {2} {3} {4}", name, hr, Marshal.PtrToStringUni(buffer), index, flags);
                Marshal.FreeHGlobal(buffer);
                int priority;
                hr = id.GetPriority(out priority);
                Console.WriteLine("GetPriority {0} = {1} {2}", name, hr, priority);
                foreach (string path in paths)
                {
                    uint attributes = Directory.Exists(path) ? FILE_ATTRIBUTE_DIRECTORY : 0;
                    Console.WriteLine("IsMemberOf {0} {1} = {2}", name, path, id.IsMemberOf(path, attributes));
                }
            }
        }

        /// <summary>
        /// A context menu for the selection, its items added to a new popup menu.
        /// </summary>
        static IContextMenu QueryMenu(List<string> paths, IntPtr hMenu)
        {
            object handler = CreateByClsid(CLSID_ContextMenu);
            int hr = ((IShellExtInit)handler).Initialize(IntPtr.Zero, new DropDataObject(paths), IntPtr.Zero);
            Console.WriteLine("Initialize = 0x{0:X}", hr);
            IContextMenu menu = (IContextMenu)handler;
            hr = menu.QueryContextMenu(hMenu, 0, 1, 0x7FFF, CMF_NORMAL);
            Console.WriteLine("QueryContextMenu = 0x{0:X}", hr);
            return menu;
        }

        static void PrintMenu(IContextMenu menu, IntPtr hMenu, string indent)
        {
            for (int pos = 0; ; pos++)
            {
                uint state = GetMenuState(hMenu, (uint)pos, MF_BYPOSITION);
                if (state == 0xFFFFFFFF)
                    break;
                StringBuilder text = new StringBuilder(256);
                GetMenuString(hMenu, (uint)pos, text, text.Capacity, MF_BYPOSITION);
                if ((state & MF_POPUP) != 0)
                {
                    Console.WriteLine("{0}item {1} popup {2}", indent, pos, text);
                    PrintMenu(menu, GetSubMenu(hMenu, pos), indent + "  ");
                }
                else if ((state & MF_SEPARATOR) != 0)
                {
                    Console.WriteLine("{0}item {1} separator", indent, pos);
                }
                else
                {
                    uint id = GetMenuItemID(hMenu, pos);
                    StringBuilder verb = new StringBuilder(64);
                    menu.GetCommandString(new UIntPtr(id - 1), GCS_VERBW, IntPtr.Zero, verb, (uint)verb.Capacity);
                    Console.WriteLine("{0}item {1} id {2} verb {3} text {4}", indent, pos, id, verb, text);
                }
            }
        }

        static void Menu(List<string> paths)
        {
            IntPtr hMenu = CreatePopupMenu();
            IContextMenu menu = QueryMenu(paths, hMenu);
            PrintMenu(menu, hMenu, "");
            DestroyMenu(hMenu);
        }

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

        /// <summary>
        /// Runs a command of the menu: the item at an offset (a number, as when the user picks it)
        /// or a verb (as ShellExecute names one).
        /// </summary>
        static void Invoke(string command, List<string> paths)
        {
            IntPtr hMenu = CreatePopupMenu();
            IContextMenu menu = QueryMenu(paths, hMenu);
            CMINVOKECOMMANDINFO info = new CMINVOKECOMMANDINFO();
            info.cbSize = Marshal.SizeOf(typeof(CMINVOKECOMMANDINFO));
            int offset;
            IntPtr verb = IntPtr.Zero;
            if (int.TryParse(command, out offset))
                info.lpVerb = new IntPtr(offset);
            else
                info.lpVerb = verb = Marshal.StringToHGlobalAnsi(command);
            info.nShow = 1;
            IntPtr pici = Marshal.AllocHGlobal(info.cbSize);
            Marshal.StructureToPtr(info, pici, false);
            int hr = menu.InvokeCommand(pici);
            Console.WriteLine("InvokeCommand {0} = 0x{1:X}", command, hr);
            Marshal.FreeHGlobal(pici);
            if (verb != IntPtr.Zero)
                Marshal.FreeHGlobal(verb);
            DestroyMenu(hMenu);
        }

        /// <summary>
        /// Copies the paths into a folder, or deletes them (folder null), through the file
        /// operation that Explorer gets: the extension's proxy around the shell's own.
        /// </summary>
        static void FileOperation(List<string> paths, string folder)
        {
            uint cookie;
            int hr = ShellFileOperation.Register(out cookie);
            if (hr != 0)
                throw new COMException("CoRegisterClassObject", hr);
            IFileOperation op = (IFileOperation)CreateByClsid(CLSID_FileOperationProxy);
            uint advise = op.Advise(new PrintingSink());
            foreach (string path in paths)
            {
                if (folder == null)
                    op.DeleteItem(new ShellItem(path), null);
                else
                    op.CopyItem(new ShellItem(path), new ShellItem(folder), null, null);
            }
            op.PerformOperations();
            bool aborted;
            op.GetAnyOperationsAborted(out aborted);
            Console.WriteLine("GetAnyOperationsAborted = {0}", aborted);
            op.Unadvise(advise);
            ((IDisposable)op).Dispose();
        }

        /// <summary>
        /// Explorer's message loop for wait seconds, then the windows still open and the end.
        /// </summary>
        static void RunFor(int wait)
        {
            if (wait <= 0)
            {
                Exit();
            }
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = wait * 1000;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                    PrintWindow(f);
                Exit();
            };
            timer.Start();
            Application.Run();
        }

        /// <summary>
        /// Ends Explorer. What the extension still writes while the process goes down (its
        /// finalizers) goes nowhere: Mono has closed the console by then.
        /// </summary>
        static void Exit()
        {
            Console.Out.Flush();
            Console.SetOut(TextWriter.Null);
            Environment.Exit(0);
        }

        static void PrintWindow(Control c)
        {
            if (c is Form)
                Console.WriteLine("window {0}", c.Text);
            if (c is TabPage)
                Console.WriteLine("tab {0}", c.Text);
            ListView list = c as ListView;
            if (list != null)
            {
                foreach (ListViewItem item in list.Items)
                {
                    List<string> cells = new List<string>();
                    foreach (ListViewItem.ListViewSubItem sub in item.SubItems)
                        cells.Add(sub.Text);
                    Console.WriteLine("row {0} | {1}", c.Name, string.Join(" | ", cells.ToArray()));
                }
            }
            foreach (Control child in c.Controls)
                PrintWindow(child);
        }
    }

    /// <summary>
    /// The selection as Explorer hands it to a menu handler: a data object with the files as a
    /// drop (CF_HDROP: a DROPFILES block of UTF-16 names).
    /// </summary>
    class DropDataObject : System.Runtime.InteropServices.ComTypes.IDataObject
    {
        const short CF_HDROP = 15;
        List<string> mPaths;

        public DropDataObject(List<string> paths)
        {
            mPaths = paths;
        }

        public void GetData(ref FORMATETC format, out STGMEDIUM medium)
        {
            if (format.cfFormat != CF_HDROP || (format.tymed & TYMED.TYMED_HGLOBAL) == 0)
                throw new COMException("DV_E_FORMATETC", unchecked((int)0x80040064));
            byte[] names = Encoding.Unicode.GetBytes(string.Join("\0", mPaths.ToArray()) + "\0\0");
            IntPtr drop = Marshal.AllocHGlobal(20 + names.Length);
            Marshal.WriteInt32(drop, 0, 20);
            Marshal.WriteInt32(drop, 4, 0);
            Marshal.WriteInt32(drop, 8, 0);
            Marshal.WriteInt32(drop, 12, 0);
            Marshal.WriteInt32(drop, 16, 1);
            Marshal.Copy(names, 0, drop + 20, names.Length);
            medium = new STGMEDIUM();
            medium.tymed = TYMED.TYMED_HGLOBAL;
            medium.unionmember = drop;
        }

        public void GetDataHere(ref FORMATETC format, ref STGMEDIUM medium) { throw new NotImplementedException(); }
        public int QueryGetData(ref FORMATETC format) { throw new NotImplementedException(); }
        public int GetCanonicalFormatEtc(ref FORMATETC formatIn, out FORMATETC formatOut) { throw new NotImplementedException(); }
        public void SetData(ref FORMATETC formatIn, ref STGMEDIUM medium, bool release) { throw new NotImplementedException(); }
        public IEnumFORMATETC EnumFormatEtc(DATADIR direction) { throw new NotImplementedException(); }
        public int DAdvise(ref FORMATETC pFormatetc, ADVF advf, IAdviseSink adviseSink, out int connection) { throw new NotImplementedException(); }
        public void DUnadvise(int connection) { throw new NotImplementedException(); }
        public int EnumDAdvise(out IEnumSTATDATA enumAdvise) { throw new NotImplementedException(); }
    }

    /// <summary>
    /// Explorer's own progress sink: prints what each item came to.
    /// </summary>
    [ComVisible(true)]
    class PrintingSink : IFileOperationProgressSink
    {
        static string Name(IShellItem item)
        {
            if (item == null)
                return "(none)";
            IntPtr p;
            item.GetDisplayName(SIGDN.FILESYSPATH, out p);
            string path = Marshal.PtrToStringAuto(p);
            Marshal.FreeCoTaskMem(p);
            return path;
        }

        public void StartOperations() { }
        public void FinishOperations(uint hrResult) { Console.WriteLine("FinishOperations 0x{0:X}", hrResult); }
        public void PreRenameItem(uint dwFlags, IShellItem psiItem, string pszNewName) { }
        public void PostRenameItem(uint dwFlags, IShellItem psiItem, string pszNewName, uint hrRename, IShellItem psiNewlyCreated) { }
        public void PreMoveItem(uint dwFlags, IShellItem psiItem, IShellItem psiDestinationFolder, string pszNewName) { }
        public void PostMoveItem(uint dwFlags, IShellItem psiItem, IShellItem psiDestinationFolder, string pszNewName, uint hrMove, IShellItem psiNewlyCreated) { }
        public void PreCopyItem(uint dwFlags, IShellItem psiItem, IShellItem psiDestinationFolder, string pszNewName) { }

        public void PostCopyItem(uint dwFlags, IShellItem psiItem, IShellItem psiDestinationFolder, string pszNewName, uint hrCopy, IShellItem psiNewlyCreated)
        {
            Console.WriteLine("PostCopyItem {0} -> {1} = 0x{2:X}", Name(psiItem), Name(psiNewlyCreated), hrCopy);
        }

        public void PreDeleteItem(uint dwFlags, IShellItem psiItem) { }

        public void PostDeleteItem(uint dwFlags, IShellItem psiItem, uint hrDelete, IShellItem psiNewlyCreated)
        {
            Console.WriteLine("PostDeleteItem {0} = 0x{1:X}", Name(psiItem), hrDelete);
        }

        public void PreNewItem(uint dwFlags, IShellItem psiDestinationFolder, string pszNewName) { }
        public void PostNewItem(uint dwFlags, IShellItem psiDestinationFolder, string pszNewName, string pszTemplateName, uint dwFileAttributes, uint hrNew, IShellItem psiNewItem) { }
        public void UpdateProgress(uint iWorkTotal, uint iWorkSoFar) { }
        public void ResetTimer() { }
        public void PauseTimer() { }
        public void ResumeTimer() { }
    }
}
