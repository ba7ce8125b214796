/*
 * Expands placeholder tags such as %IP%, %MM% or %FN% inside a text template by swapping each tag
 * for a value taken from the machine, the clock, the session or a PolicyProcess. Each tag is
 * handled by a small ElementParser subclass that supplies its tag and computes its value, while
 * the base class does the search-and-replace. Parser holds three ordered lists of these elements
 * and runs one list per call, editing the string in place through a ref parameter. Within one
 * pass, text inserted by an element is scanned only by the elements that come after it in that
 * list.
 */
using System;
using System.Collections.Generic;

using DSShared.com.lanmeno.dsclient.util;
using DSAgent.com.lanmeno.dsclient.agent.session;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.agent.form;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark
{
    /// <summary>
    /// Base for every tag expander: subclasses override the tag and value methods, and
    /// replacePattern applies them to a string.
    /// </summary>
    public class ElementParser
    {
        public virtual String getPatternTag() { return "%test%"; }
        public virtual String getPatternValue(PolicyProcess pp) { return "test"; }
        /// <summary>
        /// Replaces every occurrence of the tag and reports whether at least one was present. The
        /// value is computed before the tag is searched for, so each element's lookup runs on every
        /// pass even when the tag is absent. str must not be null.
        /// </summary>
        public bool replacePattern(ref String str, PolicyProcess pp)
        {
            bool replaced = false;
            String tag = getPatternTag();
            String value = getPatternValue(pp);
            if (str.IndexOf(tag) != -1)
            {
                replaced = true;
                str = str.Replace(tag, value);
            }
            return replaced;
        }
    }

    /*************************************************************************
     * Element - First Parser
     *************************************************************************/
    public class EP_FN : ElementParser
    {
        public override String getPatternTag() { return "%FN%"; }
        /// <summary>
        /// Returns only the last path component of the active file, for example C:\docs\plan.txt
        /// gives plan.txt, and an empty string when there is no process or file name.
        /// </summary>
        public override String getPatternValue(PolicyProcess pp)
        {
            if (pp == null) return "";
            String filename = pp.activeFilename;
            if (filename == null || filename.Length == 0) return "";
            System.IO.FileInfo file = new System.IO.FileInfo(filename);
            return file.Name;
        }
    }
    public class EP_FFN : ElementParser
    {
        public override String getPatternTag() { return "%FFN%"; }
        /// <summary>
        /// Returns the active file name exactly as stored, full path included, or an empty string
        /// when it is missing.
        /// </summary>
        public override String getPatternValue(PolicyProcess pp)
        {
            if (pp == null) return "";
            String filename = pp.activeFilename;
            if (filename == null || filename.Length == 0) return "";
            return filename;
        }
    }
    public class EP_TN : ElementParser
    {
        public override String getPatternTag() { return "%TN%"; }
        /// <summary>
        /// Asks the GUI controller to translate the process's token into a display name, trimmed; a
        /// null name becomes an empty string.
        /// </summary>
        public override String getPatternValue(PolicyProcess pp)
        {
            if (pp == null) return "";
            String tokenName = GUICtrl.getInstance().getTokenName(pp.token);
            if (tokenName != null) return tokenName.Trim();
            return "";
        }
    }
    public class EP_SL : ElementParser
    {
        public override String getPatternTag() { return "%SL%"; }
        /// <summary>
        /// Same lookup pattern as the token name, but for the process's security level.
        /// </summary>
        public override String getPatternValue(PolicyProcess pp)
        {
            if (pp == null) return "";
            String level = GUICtrl.getInstance().getSecurityLevelName(pp.securityLevel);
            if (level != null) return level.Trim();
            return "";
        }
    }
    public class EP_N : ElementParser
    {
        public override String getPatternTag() { return "%N%"; }
        public override String getPatternValue(PolicyProcess pp)
        {
            // Turns the tag into a line break, letting a template that sits on one line render
            // over several.
            return "\n";
        }
    }
    public class EP_IP : ElementParser
    {
        public override String getPatternTag() { return "%IP%"; }
        public override String getPatternValue(PolicyProcess pp)
        {
            try
            {
                List<String> list = GUtilCtrl.getInstance().listIpAddress();
                if (list.Count == 0) return "0.0.0.0";
                foreach (string ip in list)
                {
                    if (ip.StartsWith("10.") || ip.StartsWith("172.") || ip.StartsWith("192.")) return ip;
                }
                return list[0];
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return "";
            }
        }
    }
    public class EP_MA : ElementParser
    {
        public override String getPatternTag() { return "%MA%"; }
        public override String getPatternValue(PolicyProcess pp)
        {
            try
            {
                return GUtilCtrl.getInstance().getMACAddress();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return "";
            }
        }
    }
    public class EP_HN : ElementParser
    {
        public override String getPatternTag() { return "%HN%"; }
        public override String getPatternValue(PolicyProcess pp)
        {
            try
            {
                return GUtilCtrl.getInstance().getComputerName();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return "";
            }
        }
    }
    public class EP_WN : ElementParser
    {
        public override String getPatternTag() { return "%WN%"; }
        public override String getPatternValue(PolicyProcess pp)
        {
            try
            {
                return GUtilCtrl.getInstance().getWindowsUserName();
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return "";
            }
        }
    }
    public class EP_UN : ElementParser
    {
        public override String getPatternTag() { return "%UN%"; }
        public override String getPatternValue(PolicyProcess pp)
        {
            try
            {
                // Both managers are checked before the session's Windows login name is read; when
                // either is missing the tag expands to nothing.
                if (AgentMgr.getInstance() == null) return "";
                if (SessionMgr.getInstance() == null) return "";
                return SessionMgr.getInstance().winLoginName;
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return "";
            }
        }
    }

    /*************************************************************************
     * Element - Dynamic Parser
     *************************************************************************/
    public class EP_YYYY : ElementParser
    {
        public override String getPatternTag() { return "%YYYY%"; }
        public override String getPatternValue(PolicyProcess pp)
        {
            // The 000 format only sets a minimum of three digits, so a year such as 2024 is
            // written in full as 2024.
            return DateTime.Now.Year.ToString("000");
        }
    }
    public class EP_YY : ElementParser
    {
        public override String getPatternTag() { return "%YY%"; }
        public override String getPatternValue(PolicyProcess pp)
        {
            // Last two digits of the calendar year: 2024 gives 24, and 2005 gives 05 because of
            // the 00 padding.
            return (DateTime.Now.Year % 100).ToString("00");
        }
    }
    public class EP_yy : ElementParser
    {
        public override String getPatternTag() { return "%yy%"; }
        public override String getPatternValue(PolicyProcess pp)
        {
            // Subtracts 1911 from the year and keeps two digits: 2024 gives 113, then 113 % 100
            // gives 13.
            return ((DateTime.Now.Year - 1911) % 100).ToString("00");
        }
    }
    public class EP_yyy : ElementParser
    {
        public override String getPatternTag() { return "%yyy%"; }
        public override String getPatternValue(PolicyProcess pp)
        {
            // Same offset as %yy% but keeps three digits: 2024 gives 113.
            return ((DateTime.Now.Year - 1911) % 1000).ToString("000");
        }
    }
    public class EP_MM : ElementParser
    {
        public override String getPatternTag() { return "%MM%"; }
        public override String getPatternValue(PolicyProcess pp)
        {
            return DateTime.Now.Month.ToString("00");
        }
    }
    public class EP_DD : ElementParser
    {
        public override String getPatternTag() { return "%DD%"; }
        public override String getPatternValue(PolicyProcess pp)
        {
            return DateTime.Now.Day.ToString("00");
        }
    }
    public class EP_HH : ElementParser
    {
        public override String getPatternTag() { return "%HH%"; }
        public override String getPatternValue(PolicyProcess pp)
        {
            // Hour is on the 24-hour clock, padded to two digits, so 3 PM is 15 and 9 AM is 09.
            return DateTime.Now.Hour.ToString("00");
        }
    }
    public class EP_mm : ElementParser
    {
        public override String getPatternTag() { return "%mm%"; }
        public override String getPatternValue(PolicyProcess pp)
        {
            return DateTime.Now.Minute.ToString("00");
        }
    }
    public class EP_SS : ElementParser
    {
        public override String getPatternTag() { return "%SS%"; }
        public override String getPatternValue(PolicyProcess pp)
        {
            return DateTime.Now.Second.ToString("00");
        }
    }

    /*************************************************************************
     * Parser
     *************************************************************************/
    public class Parser
    {
        /// <summary>
        /// Tags for machine and user identity plus the newline tag.
        /// </summary>
        List<ElementParser> firstParser = new List<ElementParser>();
        /// <summary>
        /// Clock tags, followed by the token, level and file tags.
        /// </summary>
        List<ElementParser> dynamicPsrser = new List<ElementParser>();
        /// <summary>
        /// Only the process-dependent tags, without any clock values.
        /// </summary>
        List<ElementParser> activeParser = new List<ElementParser>();
        public Parser()
        {
            // 고정자릿수 
            // IP, MAC, HOSTNAME, WINDOWSLOGINNAME, DSLOGINNAME, NEWLINE
            // 가변자릿수
            // YYYY, YY, yy, MM, DD, HH, mm, SS, yyy
            // SecurityLevel, TokenName
            firstParser.Add(new EP_IP());
            firstParser.Add(new EP_MA());
            firstParser.Add(new EP_HN());
            firstParser.Add(new EP_WN());
            firstParser.Add(new EP_UN());
            firstParser.Add(new EP_N());

            dynamicPsrser.Add(new EP_YYYY());
            dynamicPsrser.Add(new EP_YY());
            dynamicPsrser.Add(new EP_yy());
            dynamicPsrser.Add(new EP_yyy());
            dynamicPsrser.Add(new EP_MM());
            dynamicPsrser.Add(new EP_DD());
            dynamicPsrser.Add(new EP_HH());
            dynamicPsrser.Add(new EP_mm());
            dynamicPsrser.Add(new EP_SS());
            dynamicPsrser.Add(new EP_TN());
            dynamicPsrser.Add(new EP_SL());
            dynamicPsrser.Add(new EP_FN());
            dynamicPsrser.Add(new EP_FFN());

            activeParser.Add(new EP_TN());
            activeParser.Add(new EP_SL());
            activeParser.Add(new EP_FN());
            activeParser.Add(new EP_FFN());
        }
        /// <summary>
        /// Runs every element in the list, never stopping at the first match, and returns true if
        /// any element replaced its tag. EP_N runs last, so a %N% inside an inserted host or user
        /// name still becomes a line break.
        /// </summary>
        public bool firstParse(ref String src, PolicyProcess pp)
        {
            bool foundPattern = false;
            foreach (ElementParser ep in firstParser)
            {
                foundPattern = (ep.replacePattern(ref src, pp)) ? true : foundPattern;
            }
            return foundPattern;
        }
        /// <summary>
        /// Clock values are replaced before the file name tags, so date-like tags appearing inside
        /// a file name are left as they are in this pass.
        /// </summary>
        public bool dynamicPsrse(ref String src, PolicyProcess pp)
        {
            bool foundPattern = false;
            foreach (ElementParser ep in dynamicPsrser)
            {
                foundPattern = (ep.replacePattern(ref src, pp)) ? true : foundPattern;
            }
            return foundPattern;
        }
        /// <summary>
        /// Refreshes only the token, security level and file name tags, leaving any time tags
        /// untouched.
        /// </summary>
        public bool activeParse(ref String src, PolicyProcess pp)
        {
            bool foundPattern = false;
            foreach (ElementParser ep in activeParser)
            {
                foundPattern = (ep.replacePattern(ref src, pp)) ? true : foundPattern;
            }
            return foundPattern;
        }
    }
}
