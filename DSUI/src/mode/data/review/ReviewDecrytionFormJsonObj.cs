/*
 * Holds a decryption form's task ID and a list of its file items, each a ReviewFileItemJsonObj;
 * both fields start non-null, as an empty string and an empty list, so items can be added at once.
 */
using System.Collections.Generic;
using DSUI.com.lanmeno.dsclient.ui.mode.data.review;
using DSUI.com.lanmeno.dsclient.ui.form.review.decryption;

namespace DSUI.com.lanmeno.dsclient.ui.mode.data.review
{
    public class ReviewDecrytionFormJsonObj
    {
        public string taskID = "";
        public List<ReviewFileItemJsonObj> fileItems = new List<ReviewFileItemJsonObj>();
    }
}
