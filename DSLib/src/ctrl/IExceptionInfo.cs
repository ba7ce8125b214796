/*
 * Wraps an exception with a message for display and tells whether detail is available.
 */
using System;

namespace DSLib.com.lanmeno.dslib.form.ctrl
{
    public interface IExceptionInfo
    {
        String getShowMessage();
        Boolean hasDetailMsg();
        Exception getException();
    }
}
