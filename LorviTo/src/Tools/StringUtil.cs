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
    }
}
