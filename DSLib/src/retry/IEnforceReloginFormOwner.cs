/*
 * Owner hooks for a plain relogin and an enforced relogin.
 */
namespace DSLib.com.lanmeno.dslib.form.retry
{
    public interface IEnforceReloginFormOwner
    {
        void userRelogin();
        void enforceRelogin();

    }
}
