/*
 * One file entry of a free-viewer review form, used as an element of FreeViewerFormData.fileItems;
 * it also carries its taskID, and downloadURL defaults to an empty string.
 */
using DSShared.com.lanmeno.dsclient.user;

namespace DSUI.com.lanmeno.dsclient.ui.mode.data.review
{
    public class FreeViewerFileItemVO
    {
        public string itemID;               // ITEM ID
        public string taskID;               // TASK ID
        public string clientFilePath;       // 檔案名稱
        public string serverFilePath;       // 所存在GS裡面的檔名
        public string fileSignature;        // 檔案經過hash的簽章
        public int state;                   // 審核狀態

        public string downloadURL = "";     // 多方審核原始檔案下載URL
    }
}
