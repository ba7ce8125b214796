/*
 * What a file selection panel needs: its form name, the IFileSelectOwner it reports to, the
 * current file list, file-type lookups and a localized message.
 */
using DSLib.com.lanmeno.dslib.form.ctrl;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.common.ctrl
{
    public interface IFileSelectPanel
    {

        string getFormName();
        IFileSelectOwner getIFileSelectOwner();
        List<IData> getFileList();

        int getEncryptedFileType(String filename);
        String getFileSubIconByEncryptedFileType(String fullname);

        String getMsg_InfoMsg_EncryptForm_Msg9();
    }
}
