/*
 * Taskbar notice for idle timeouts: a click on its title or text opens the timeout confirmation
 * form through IdleCheckCtrl and hides the notifier, while closing it only hides it.
 */
using System;
using DSAgent.com.lanmeno.dsclient.agent.form;

namespace DSAgent.com.lanmeno.dsclient.agent.mode.idle
{
    public class IdleTimeOutMsg : TaskbarNotifierMsg 
    {
        private IdleCheckCtrl icCtrl;

        public IdleTimeOutMsg(
                            IdleCheckCtrl ctrl
                            ,String title 
                            ,String content
                            ):base(title, content)
        {
            this.icCtrl = ctrl;
        }

        public override void msgCloseClick(object obj, EventArgs ea)
        {
            GUICtrl.getInstance().zenraraTaskbarNotifier.Hide();
        }

        public override void msgTitleClick(object obj, EventArgs ea)
        {
            // The form is requested before the shared notifier is hidden; repeated clicks reuse an
            // open form through showCheckTimeOutForm.
            icCtrl.showCheckTimeOutForm();
            GUICtrl.getInstance().zenraraTaskbarNotifier.Hide();
        }

        public override void msgContentClick(object obj, EventArgs ea)
        {
            icCtrl.showCheckTimeOutForm();
            GUICtrl.getInstance().zenraraTaskbarNotifier.Hide();
        }
    }
}
