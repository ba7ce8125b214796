using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace LorviTo.Tools
{
    public class PDFUtil
    {
        /// <summary>
        /// Finds the name a PDF carries for itself (the /Title of its document information) before
        /// it is opened, and logs it beside the file's own name.
        /// </summary>
        public static void ShowAdobeFilenameFirst(string filename)
        {
            try
            {
                string text = Encoding.GetEncoding("iso-8859-1").GetString(File.ReadAllBytes(filename));
                Match m = Regex.Match(text, @"/Title\s*\(([^)]*)\)");
                DebugMgr.Info("[PDF] {0} title={1}", Path.GetFileName(filename), m.Success ? m.Groups[1].Value : "(none)");
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
            }
        }
    }
}
