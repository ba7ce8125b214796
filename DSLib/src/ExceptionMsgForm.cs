namespace DSLib.com.lanmeno.dslib.form
{
    /// <summary>
    /// ExceptionMsgForm2 with OK alone, standing where Cancel stands.
    /// </summary>
    public class ExceptionMsgForm : ExceptionMsgForm2
    {
        public ExceptionMsgForm(DSFormLib lib) : base(lib)
        {
            cancelJB.Visible = false;
            okJB.Location = cancelJB.Location;
        }
    }
}
