using System;
using Microsoft.Win32;

namespace DSAux
{
    /// <summary>
    /// Removes the registration of a shell extension: the handler's entry under each file type's
    /// shellex\{extension key}, its approval in the handler list of its kind
    /// (HKLM\...\PreviewHandlers for preview handlers) and its HKCR\CLSID key.
    /// </summary>
    class ShellExtInstaller
    {
        const string PREVIEW_HANDLERS = @"SOFTWARE\Microsoft\Windows\CurrentVersion\PreviewHandlers";

        string mName;
        string mExtensionKey;
        string mClsid;

        public ShellExtInstaller(string name, string extensionKey, string clsid)
        {
            mName = name;
            mExtensionKey = extensionKey;
            mClsid = clsid;
        }

        public void Uninstall()
        {
            foreach (string type in Registry.ClassesRoot.GetSubKeyNames())
            {
                string path = type + @"\shellex\" + mExtensionKey;
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(path))
                {
                    if (key == null || !mClsid.Equals(key.GetValue("") as string, StringComparison.OrdinalIgnoreCase))
                        continue;
                }
                Console.WriteLine("Remove {0} HKCR\\{1}", mName, path);
                Registry.ClassesRoot.DeleteSubKeyTree(path);
            }
            using (RegistryKey handlers = Registry.LocalMachine.OpenSubKey(PREVIEW_HANDLERS, true))
            {
                if (handlers != null && handlers.GetValue(mClsid) != null)
                    handlers.DeleteValue(mClsid);
            }
            if (Registry.ClassesRoot.OpenSubKey(@"CLSID\" + mClsid) != null)
                Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + mClsid);
        }
    }
}
