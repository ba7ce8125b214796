/*
 * Cloak states for an application view, numbered from 0 to 2, for use with the virtual desktop COM
 * interfaces.
 */
namespace DSShared.com.lanmeno.dsclient.virtualdesktop.interop
{
    public enum APPLICATION_VIEW_CLOAK_TYPE
    {
        AVCT_NONE = 0,
        AVCT_DEFAULT = 1,
        AVCT_VIRTUAL_DESKTOP = 2
    }
}
