/*
 * Owner hooks for a plain logout and an enforced logout with a reason.
 */
using System;

namespace DSLib.com.lanmeno.dslib.form.retry
{
    public interface IEnforceLogoutFormOwner
    {
        void userLogout();
        void enforceLogout(String reason);
    }
}
