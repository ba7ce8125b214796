/*
 * Form side of enforced logout: it is set up with the library, a controller and a delay, then
 * updates its time label and closes.
 */
using DSLib.com.lanmeno.dslib.form.retry.data;

namespace DSLib.com.lanmeno.dslib.form.retry
{
    public interface IEnforceForm
    {
        void initForm(DSFormLib lib, EnforceLogoutCtrl ctrl, int afterTime);
        void setTimeLabel(int displayTime);
        void closeEnforceForm();

    }
}
