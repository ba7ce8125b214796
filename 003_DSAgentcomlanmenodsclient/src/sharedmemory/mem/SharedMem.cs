using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace DSAgent.com.lanmeno.dsclient.sharedmemory.mem
{
    /// <summary>
    /// A block of shared memory (a named file mapping) that a command reads its request from and
    /// writes its reply to, at byte offsets.
    /// </summary>
    public class SharedMem : IDisposable
    {
        public String name;
        public int size;
        private MemoryMappedFile mmf;
        private MemoryMappedViewAccessor view;

        public SharedMem(String name, int size)
        {
            this.name = name;
            this.size = size;
            this.mmf = MemoryMappedFile.CreateOrOpen(name, size);
            this.view = mmf.CreateViewAccessor(0, size);
        }

        public void get_Mem(long offset, byte[] buff)
        {
            view.ReadArray(offset, buff, 0, buff.Length);
        }

        public void set_Mem(long offset, byte[] buff)
        {
            view.WriteArray(offset, buff, 0, buff.Length);
        }

        public T Pointer2Struct<T>(long offset)
        {
            byte[] buff = new byte[Marshal.SizeOf(typeof(T))];
            get_Mem(offset, buff);
            GCHandle h = GCHandle.Alloc(buff, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                h.Free();
            }
        }

        public void Struct2Pointer<T>(T obj, long offset)
        {
            byte[] buff = new byte[Marshal.SizeOf(obj)];
            GCHandle h = GCHandle.Alloc(buff, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(obj, h.AddrOfPinnedObject(), false);
            }
            finally
            {
                h.Free();
            }
            set_Mem(offset, buff);
        }

        public void Dispose()
        {
            view.Dispose();
            mmf.Dispose();
        }
    }
}
