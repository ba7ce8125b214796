/*
 * Selection modes for a tree view; explicit values zero to five keep casts stable.
 */
namespace TaldeDor.Windows.Controls
{
    public enum TreeViewSelectionMode
    {
        SingleSelect=0,
        MultiSelect=1,
        MultiSelectSameRootBranch=2,
        MultiSelectSameLevel=3,
        MultiSelectSameLevelAndRootBranch=4,
        MultiSelectSameParent=5,
    }
}
