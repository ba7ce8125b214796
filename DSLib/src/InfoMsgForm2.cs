namespace DSLib.com.lanmeno.dslib.form
{
    /// <summary>
    /// ConformMsgForm2 with OK alone, standing where Cancel stands; dontShowAgain holds the box's
    /// answer.
    /// </summary>
    public class InfoMsgForm2 : ConformMsgForm2
    {
        public InfoMsgForm2(DSFormLib lib) : base(lib)
        {
            button1.Visible = false;
            okJB.Location = button1.Location;
            // A language change puts okJB back at its resource location; the layout that follows
            // moves it again.
            Layout += delegate { okJB.Location = button1.Location; };
        }
    }
}
