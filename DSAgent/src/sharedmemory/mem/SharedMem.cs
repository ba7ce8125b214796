using System;
using System.Runtime.InteropServices;

namespace DSAgent.com.lanmeno.dsclient.sharedmemory.mem
{
    /// <summary>
    /// A block of shared memory (a named file mapping in the paging file) that a command reads its
    /// request from and writes its reply to, at byte offsets. Made by one side (create) and opened
    /// by the other by its name.
    /// </summary>
    public class SharedMem : IDisposable
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CreateFileMapping(IntPtr hFile, IntPtr lpAttributes, uint flProtect, uint dwMaximumSizeHigh, uint dwMaximumSizeLow, string lpName);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr OpenFileMapping(uint dwDesiredAccess, bool bInheritHandle, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, uint dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, UIntPtr dwNumberOfBytesToMap);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        private const uint PAGE_READWRITE = 0x04;
        private const uint FILE_MAP_ALL_ACCESS = 0xF001F;

        public String name;
        public int size;
        private IntPtr hMapping = IntPtr.Zero;
        private IntPtr view = IntPtr.Zero;

        /// <summary>Makes the block (size bytes, zeroed).</summary>
        public SharedMem(String name, int size)
        {
            this.name = name;
            this.size = size;
            hMapping = CreateFileMapping(new IntPtr(-1), IntPtr.Zero, PAGE_READWRITE, 0, (uint)size, name);
            mapView();
        }

        /// <summary>Opens the block that the other side made; isOpen tells whether it was there.</summary>
        public SharedMem(String name)
        {
            this.name = name;
            hMapping = OpenFileMapping(FILE_MAP_ALL_ACCESS, false, name);
            mapView();
        }

        private void mapView()
        {
            if (hMapping != IntPtr.Zero)
            {
                view = MapViewOfFile(hMapping, FILE_MAP_ALL_ACCESS, 0, 0, UIntPtr.Zero);
            }
        }

        public bool isOpen()
        {
            return view != IntPtr.Zero;
        }

        public void get_Mem(long offset, byte[] buff)
        {
            Marshal.Copy(new IntPtr(view.ToInt64() + offset), buff, 0, buff.Length);
        }

        public void set_Mem(long offset, byte[] buff)
        {
            Marshal.Copy(buff, 0, new IntPtr(view.ToInt64() + offset), buff.Length);
        }

        public int get_Int32(long offset)
        {
            return Marshal.ReadInt32(new IntPtr(view.ToInt64() + offset));
        }

        public void set_Int32(long offset, int value)
        {
            Marshal.WriteInt32(new IntPtr(view.ToInt64() + offset), value);
        }

        /// <summary>Sets the int at offset to value if it holds comparand; answers what it held.</summary>
        public unsafe int compareExchange_Int32(long offset, int value, int comparand)
        {
            return System.Threading.Interlocked.CompareExchange(ref *(int*)(view.ToInt64() + offset), value, comparand);
        }

        public T Pointer2Struct<T>(long offset)
        {
            return (T)Marshal.PtrToStructure(new IntPtr(view.ToInt64() + offset), typeof(T));
        }

        public void Struct2Pointer<T>(T obj, long offset)
        {
            Marshal.StructureToPtr(obj, new IntPtr(view.ToInt64() + offset), false);
        }

        public void Dispose()
        {
            if (view != IntPtr.Zero)
            {
                UnmapViewOfFile(view);
                view = IntPtr.Zero;
            }
            if (hMapping != IntPtr.Zero)
            {
                CloseHandle(hMapping);
                hMapping = IntPtr.Zero;
            }
        }
    }
}
