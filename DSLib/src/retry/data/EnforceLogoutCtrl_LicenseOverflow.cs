namespace DSLib.com.lanmeno.dslib.form.retry.data
{
    /// <summary>
    /// The forced sign-out countdown of a session whose server ran out of connection licences: the
    /// same countdown as EnforceLogoutCtrl, a separate one (so a running forced sign-out does not
    /// block it), with its own reason.
    /// </summary>
    public class EnforceLogoutCtrl_LicenseOverflow : EnforceLogoutCtrl
    {
        public EnforceLogoutCtrl_LicenseOverflow(DSFormLib lib, IEnforceLogoutFormOwner o) : base(lib, o)
        {
        }

        public override string getEnforceReason()
        {
            return string.Format(this.dsLib.getResString("EnforceLogoutCtrl_LicenseOverflow_Msg1"), this.dsLib.getOwner().getProductName());
        }
    }
}
