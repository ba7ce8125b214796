using System;
using System.Runtime.InteropServices;

public class GACTool
{
    [DllImport("Fusion.dll", EntryPoint = "CreateAssemblyCache", CharSet = CharSet.Auto)]
    internal static extern int CreateAssemblyCache(out IAssemblyCache ppAsmCache, uint dwReserved);

    public static int AddAssemblyToCache(string assembly)
    {
        IAssemblyCache ac = null;
        int hresult = CreateAssemblyCache(out ac, 0);

        if (hresult != 0)
        {
            return hresult;
        }

        return ac.InstallAssembly(0, assembly, IntPtr.Zero);
    }

    public static int RemoveAssemblyFromCache(string assembly)
    {
        IAssemblyCache ac = null;
        uint disposition = 0;
        int hresult = 0;

        hresult = CreateAssemblyCache(out ac, 0);

        if (hresult != 0)
        {
            return hresult;
        }

        hresult = ac.UninstallAssembly(0, assembly, IntPtr.Zero, out disposition);

        return hresult;
    }
}
