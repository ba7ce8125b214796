using System;
using System.Text;
using System.Runtime.InteropServices;

namespace DSShared.com.lanmeno.dsclient.clipboard
{
    public class DSClipboardCtrl
    {

        public static DSClipboardCtrl thisInstance;
        public static DSClipboardCtrl getInstance()
        {
            return thisInstance;
        }

        static DSClipboardCtrl() {
            thisInstance = new DSClipboardCtrl();
        }

        #region Clipboard API
        public bool emptyClipboard() {
            return Win32ClipboardAPI.EmptyClipboard();
        }
        public bool openClipboard() { 
            return Win32ClipboardAPI.OpenClipboard(IntPtr.Zero);
        }

        public String getClipboardData_String(uint format) {

            if (!openClipboard()) {
                return null;
            }
            byte[] buff;
            try
            {
                IntPtr strPtr = Win32ClipboardAPI.GetClipboardData(format);
                if (strPtr == IntPtr.Zero)
                {
                    return null;
                }
                UIntPtr glen = Win32MemoryAPI.GlobalSize(strPtr);
                IntPtr gptr = Win32MemoryAPI.GlobalLock(strPtr);
                if ((UInt32)glen > 0)
                {
                    buff = new byte[(UInt32)glen];
                    int len=Convert.ToInt32(glen.ToString());
                    System.Runtime.InteropServices.Marshal.Copy(gptr, buff, 0, len);
                }
                else
                {
                    buff = new byte[0];
                }
                Win32MemoryAPI.GlobalUnlock(strPtr);
            }
            finally {
                Win32ClipboardAPI.CloseClipboard();
            }
            String str_read = Encoding.Unicode.GetString(buff);
            return str_read.Trim(new char[1]);
        }

        public String getClipboardData_String(String formatStr)
        {
            uint format=Win32ClipboardAPI.RegisterClipboardFormat(formatStr);
            return getClipboardData_String(format);
        }


        public int getClipboardData_Int(uint format) {

            if (!openClipboard())
            {
                return 0;
            }
            byte[] buff;
            try
            {
                IntPtr strPtr = Win32ClipboardAPI.GetClipboardData(format);
                if (strPtr == IntPtr.Zero)
                {
                    return 0;
                }
                UIntPtr glen = Win32MemoryAPI.GlobalSize(strPtr);
                IntPtr gptr = Win32MemoryAPI.GlobalLock(strPtr);
                if ((UInt32)glen > 0)
                {
                    buff = new byte[(UInt32)glen];
                    int len = Convert.ToInt32(glen.ToString());
                    System.Runtime.InteropServices.Marshal.Copy(gptr, buff, 0, len);
                }
                else
                {
                    buff = new byte[0];
                }
                Win32MemoryAPI.GlobalUnlock(strPtr);
            }
            finally
            {
                Win32ClipboardAPI.CloseClipboard();
            }
            String str_read = Encoding.Default.GetString(buff);
            return Convert.ToInt32(str_read.Trim(new char[1]));
        }
        public int getClipboardData_Int(String formatStr)
        {
            uint format = Win32ClipboardAPI.RegisterClipboardFormat(formatStr);
            return getClipboardData_Int(format);
        }
         #endregion

    }
}
