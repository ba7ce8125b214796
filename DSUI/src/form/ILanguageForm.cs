/*
 * Contract for forms that switch display culture and show or hide.
 */
using System.Globalization;

namespace DSUI.com.lanmeno.dsclient.ui.form
{
    public interface ILanguageForm
    {
        void changeLanguage(CultureInfo info);
        void setVisible(bool isVisible);
    }
}
