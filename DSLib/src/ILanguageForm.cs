/*
 * Contract for a form that can switch culture and show or hide itself.
 */
using System;
using System.Globalization;

namespace DSLib.com.lanmeno.dslib.form
{
    public interface ILanguageForm
    {
        void changeLanguage(CultureInfo info);

        void setVisible(Boolean isVisible);

    }
}
