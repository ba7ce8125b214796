namespace DSLib.com.lanmeno.dslib.form
{
    /// <summary>
    /// ConformMsgForm2 without the "don't show again" box: OK or Cancel, read through isOK.
    /// </summary>
    public class ConformMsgForm : ConformMsgForm2
    {
        public ConformMsgForm(DSFormLib lib) : base(lib)
        {
            dontShowCB.Visible = false;
        }
    }
}
