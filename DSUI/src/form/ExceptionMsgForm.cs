namespace DSUI.com.lanmeno.dsclient.ui.form
{
    /// <summary>
    /// The form library's error detail dialog (message and exception text), owned by the front end.
    /// </summary>
    public class ExceptionMsgForm : DSLib.com.lanmeno.dslib.form.ExceptionMsgForm
    {
        public ExceptionMsgForm() : base(GUICtrl.getInstance().dsFormLib)
        {
        }
    }
}

namespace DSUI.com.lanmeno.dsclient.ui.form.decrypt
{
    /// <summary>
    /// The error detail dialog as the decrypt query list opens it.
    /// </summary>
    public class ExceptionMsgForm : DSUI.com.lanmeno.dsclient.ui.form.ExceptionMsgForm
    {
    }
}
