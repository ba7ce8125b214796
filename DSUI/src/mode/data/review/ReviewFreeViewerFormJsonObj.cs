/*
 * Holds a free-viewer form's task ID and a list of its file items, each a ReviewFileItemJsonObj;
 * both start non-null, as an empty string and an empty list.
 */
using System.Collections.Generic;
using DSUI.com.lanmeno.dsclient.ui.mode.data.review;
using DSUI.com.lanmeno.dsclient.ui.form.review.freeviewer;

namespace DSUI.com.lanmeno.dsclient.ui.mode.data.review
{
    public class ReviewFreeViewerFormJsonObj
    {
        public string taskID = "";
        public List<ReviewFileItemJsonObj> fileItems = new List<ReviewFileItemJsonObj>();
    }
}
