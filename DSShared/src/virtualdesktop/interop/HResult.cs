/*
 * Named HRESULT codes, stored as uint so they can be compared directly with failure codes from COM
 * calls.
 */
namespace DSShared.com.lanmeno.dsclient.virtualdesktop.interop
{
    public enum HResult : uint
    {
        TYPE_E_OUTOFBOUNDS = 0x80028CA1u,
        TYPE_E_ELEMENTNOTFOUND = 0x8002802bu,
        REGDB_E_CLASSNOTREG = 0x80040154u,
        RPC_SERVER_Unavailable = 0x800706Bau
    }
}
