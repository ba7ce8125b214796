using System;
using Microsoft.Win32;

namespace DSShared.com.lanmeno.dsclient.util
{
    /// <summary>
    /// Registry writes through a chosen view (the 32-bit or the 64-bit one), so that a 32-bit
    /// client sets the value that 64-bit programs read too.
    /// </summary>
    public class NativeRegUtil
    {
        public const uint HKEY_CLASSES_ROOT = 0x80000000;
        public const uint HKEY_CURRENT_USER = 0x80000001;
        public const uint HKEY_LOCAL_MACHINE = 0x80000002;
        public const uint HKEY_USERS = 0x80000003;

        private readonly RegistryView view;

        protected NativeRegUtil(RegistryView view)
        {
            this.view = view;
        }

        public static NativeRegUtil init_RegUtil_x86_View()
        {
            return new NativeRegUtil(RegistryView.Registry32);
        }

        public static NativeRegUtil init_RegUtil_x64_View()
        {
            return new NativeRegUtil(RegistryView.Registry64);
        }

        protected static RegistryHive toHive(uint hkey)
        {
            switch (hkey)
            {
                case HKEY_CLASSES_ROOT: return RegistryHive.ClassesRoot;
                case HKEY_LOCAL_MACHINE: return RegistryHive.LocalMachine;
                case HKEY_USERS: return RegistryHive.Users;
                default: return RegistryHive.CurrentUser;
            }
        }

        /// <summary>
        /// Sets the value, creating the key when it is missing.
        /// </summary>
        public void setValueEx(uint hkey, String subKey, String name, Object value, RegistryValueKind kind)
        {
            using (RegistryKey root = RegistryKey.OpenBaseKey(toHive(hkey), view))
            using (RegistryKey key = root.CreateSubKey(subKey))
            {
                key.SetValue(name, value, kind);
            }
        }

        public Object getValueEx(uint hkey, String subKey, String name)
        {
            using (RegistryKey root = RegistryKey.OpenBaseKey(toHive(hkey), view))
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                return key == null ? null : key.GetValue(name);
            }
        }
    }
}
