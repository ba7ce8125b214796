/*
 * Sends an offline license request by mail. The request content is written to a temporary file,
 * attached, and handed to a MAPI mail popup owned by the main window. When the popup call returns
 * anything other than 0, the same content is shown in a form instead.
 */
using System;
using DSUI.com.lanmeno.dsclient.ui.mode.data;
using DSUI.com.lanmeno.dsclient.ui.form.offline;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.mode.offline
{
    public class EmailApplyOfflineLicenseThread
    {
        private OfflineOtherContent ooContent;

        public EmailApplyOfflineLicenseThread(OfflineOtherContent content)
        {
            ooContent = content;
        }

        public void send()
        {
            MAPI mm = new MAPI();
            String filename = GUtilCtrl.getInstance().getUserTmpPath("ApplyLicenseInfo.dat");
            ooContent.writeToFile(filename);
            mm.AddAttachment(filename);
            int result = mm.SendMailPopup(GUICtrl.getInstance().mainForm.Handle,ooContent.generateMailTiltle(), ooContent.generateMailContent());
            if (result != 0)
            {
                EmailContentForm showForm = new EmailContentForm();
                showForm.setEmailContent(ooContent);
                showForm.Show();
            }
        }
    }
}
