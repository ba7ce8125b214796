/*
 * Wraps a single file item ID for the fileItems lists of the review form objects.
 */
namespace DSUI.com.lanmeno.dsclient.ui.mode.data.review
{
    public class ReviewFileItemJsonObj
    {
        public string itemID;
    }
}
