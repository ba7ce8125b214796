using System.Text.RegularExpressions;
using DSShared.com.lanmeno.dsclient.util;

namespace LorviTo.Tools
{
    public class StringUtil
    {
        /// <summary>
        /// Compares a text with a pattern in which '?' stands for one character and '*' for any
        /// number, e.g. "?:" matches "c:" but not "c:\" (DSShared's wildcard match).
        /// </summary>
        public static bool CompareWildcard(string pattern, string text, bool ignoreCase)
        {
            return ignoreCase ? GUtilCtrl.getInstance().wildicmp(pattern, text) : GUtilCtrl.getInstance().wildcmp(pattern, text);
        }

        /// <summary>
        /// One command-line argument as Windows' programs read it back: in quotes, a quote in it
        /// and the backslashes before a quote or the end escaped, so that it arrives whole.
        /// </summary>
        public static string QuoteArgument(string arg)
        {
            return "\"" + Regex.Replace(Regex.Replace(arg, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1") + "\"";
        }
    }
}
