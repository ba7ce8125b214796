/*
 * Contract a file-selection dialog uses with its owner: get the Form, turn filenames into IData,
 * check listing, add entries, trigger action.
 */
using DSLib.com.lanmeno.dslib.form;
using DSUI.com.lanmeno.dsclient.ui.mode.data;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DSUI.com.lanmeno.dsclient.ui.form
{
    public interface IFileSelectOwner
    {
        Form getOwnerForm();

        void addRange(List<IData> range);

        IData createDataInstance(string filename);

        bool checkIsInFileList(IData data, WaitingCancelForm wf);

        void ownerDoing();
    }
}
