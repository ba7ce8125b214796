/*
 * Server event type 4, which decrypts without user input the files the server lists as requested
 * for decryption. doEventRun fetches the list from NetCtrl, converts it to QueryDecryptFile items,
 * decrypts each with the session's private key and counts the outcomes. It then shows a taskbar
 * notice with both counts. Opening the event leads to the decrypt query screen only when something
 * failed.
 */
using System;
using System.Collections.Generic;
using DSLib.com.lanmeno.dslib;
using DSLib.com.lanmeno.dslib.form;
using DSShared.com.lanmeno.dsclient.util;
using DSUI.com.lanmeno.dsclient.ui.mode.data;
using DSUI.com.lanmeno.dsclient.ui.net;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server.events
{
    public class ManagerApproveAutoDecryptEvent : ServerEvent
    {
        /// <summary>
        /// Both counters are only ever incremented, and getEventMsg reads them, so the history
        /// entry shows the counts from the run. A second run on the same instance would add to
        /// them.
        /// </summary>
        private int successCount = 0;

        private int errorCount = 0;

        public override string getEventType()
        {
            return GUICtrl.getInstance().getResString("SysEvent_ManagerApproveAutoDecryptEvent");
        }

        public override string getEventMsg()
        {
            return String.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg16"), successCount, errorCount);
        }

        public ManagerApproveAutoDecryptEvent(ServerEventCtrl ctrl) : base(ctrl)
        {
            this.eventType = 4;
        }

        protected override void doEventRun()
        {
            try
            {
                ClientStub_CSharp.DecryptFileItemInfo[] aryDfi = NetCtrl.getInstance().listReqDecryptFiles();
                List<QueryDecryptFile> list = new List<QueryDecryptFile>();
                QueryDecryptFile.readFromClientStub(aryDfi, list);
                String selfPrivateKey = NetCtrl.getInstance().sessionData.privateKey;
                // Each decryptFile call that returns false counts as an error. With 3 listed files
                // of which 2 succeed, the message is formatted with 2 and 1.
                foreach (QueryDecryptFile qdfi in list)
                {
                    if (qdfi.decryptFile(selfPrivateKey, false))
                    {
                        successCount++;
                    }
                    else
                    {
                        errorCount++;
                    }
                }
                String msg = String.Format(GUICtrl.getInstance().getResString("InfoMsg_DecryptCtrl_Msg16"), successCount, errorCount);
                ManagerApproveAutoDecryptEvent_Msg tnMsg = new ManagerApproveAutoDecryptEvent_Msg(this, msg, successCount, errorCount);
                GUICtrl.getInstance().dsFormLib.showTaskbarMsg(tnMsg);
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }
            finally
            {
                base.doEventRun();
            }
        }

        public override void eventAction()
        {
            this.seCtrl.userOpenEvent(this);
            // An errorCount of 0 leaves nothing to follow up, so only the event is marked seen.
            if (errorCount != 0)
            {
                GUICtrl.getInstance().menuDecryptQuery();
            }
        }
    }

    public class ManagerApproveAutoDecryptEvent_Msg : TaskbarNotifierMsg
    {
        private ServerEvent serverEvent;
        private int successCount;
        private int errorCount;

        public ManagerApproveAutoDecryptEvent_Msg(ServerEvent se, string msg, int sc, int ec) : base(GUICtrl.getInstance().dsFormLib)
        {
            this.serverEvent = se;
            this.title = GUICtrl.getInstance().getResString("SystemMsg_Title");
            this.content = msg;
            this.successCount = sc;
            this.errorCount = ec;
        }

        public override void msgClick()
        {
            this.serverEvent.messageAction();
        }

        public override void msgHide()
        {
        }
    }
}
