/*
 * Owner hooks for the timeout check: logout, the timeout value and closing the form.
 */
namespace DSLib.com.lanmeno.dslib.form.retry
{
    public interface ICheckTimeOutFormOwner {
        void userLogout();
        long getTimeOut();
        void closeForm();
    }
}
