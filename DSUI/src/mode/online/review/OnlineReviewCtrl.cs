namespace DSUI.com.lanmeno.dsclient.ui.mode.online.OnlineMC_ReviewCtrl
{
    /// <summary>
    /// The review (job list) controller as the server events see it; the mode's ReviewCtrl is it.
    /// </summary>
    public interface OnlineReviewCtrl
    {
        void online_jobListQuery_TriggerReload();
        void online_jobListQuery_TriggerShow();
    }
}
