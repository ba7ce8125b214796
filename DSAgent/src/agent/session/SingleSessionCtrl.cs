namespace DSAgent.com.lanmeno.dsclient.agent.session
{
    /// <summary>
    /// One user per Windows session (the desktop).
    /// </summary>
    public class SingleSessionCtrl : SessionCtrl
    {
        public override string getSessionName()
        {
            return "Desktop";
        }

        public override int getSessionType()
        {
            return 0;
        }

        public override bool isMultiSession()
        {
            return false;
        }
    }
}
