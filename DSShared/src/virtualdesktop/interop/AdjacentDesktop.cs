/*
 * Directions for an adjacent desktop. Numbering starts at 3, so RightDirection is implicitly 4.
 */
namespace DSShared.com.lanmeno.dsclient.virtualdesktop.interop
{
    public enum AdjacentDesktop
    {
        LeftDirection = 3,
        RightDirection
    }
}
