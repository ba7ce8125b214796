using System.Text.RegularExpressions;

namespace LorviTo.Tools
{
    public class StringUtil
    {
        /// <summary>
        /// Compares a text with a pattern in which '?' stands for one character and '*' for any
        /// number, e.g. "?:" matches "c:" but not "c:\".
        /// </summary>
        public static bool CompareWWc(string pattern, string text, bool ignoreCase)
        {
            string regex = "^" + Regex.Escape(pattern).Replace(@"\?", ".").Replace(@"\*", ".*") + "$";
            return Regex.IsMatch(text, regex, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
        }
    }
}
