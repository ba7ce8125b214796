namespace DSLib.com.lanmeno.dslib.form
{
    /// <summary>
    /// InfoMsgForm2 without the "don't show again" box, under the caller's title.
    /// </summary>
    public class InfoMsgForm : InfoMsgForm2
    {
        private string title;

        public InfoMsgForm(DSFormLib lib) : base(lib)
        {
            dontShowCB.Visible = false;
        }

        public new void setMsg(string t, string m)
        {
            title = t;
            base.setMsg(t, m);
        }

        /// <summary>
        /// Once setMsg has run, the caller's title stands over the one ConformMsgForm2 sets, also
        /// after a language change.
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = title ?? value; }
        }
    }
}
