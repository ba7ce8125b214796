/*
 * Lets a form take part in window flashing: setup, access to the form, and a first-normal
 * callback.
 */
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.ctrl
{
    public interface IFlashWindow
    {
        void setupFormFlashCtrl();
        Form getForm();
        void firstNormalEvent();
    }
}
