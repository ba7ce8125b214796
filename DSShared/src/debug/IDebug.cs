/*
 * A debug-output contract: a debug-mode check, message output with or without a console colour,
 * and exception output.
 */
using System;

namespace DSShared.com.lanmeno.dsclient.debug
{
    public interface IDebug
    {
        Boolean isDebug();
        void debug(ConsoleColor c, String str);
        void debug(String str);
        void writeException(Exception ex);
    }
}
