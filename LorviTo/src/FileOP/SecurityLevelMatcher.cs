/*
 * Holds one named security level: a numeric level plus case-insensitive file name wildcard rules
 * parsed from a '|'-separated string. Until ParseRules succeeds, Enable is false and the level is
 * 0. SecurityLevelModifier builds one per configured level and sorts them by level.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MINOZA.Core;
using LorviTo.Utils;

namespace LorviTo.FileOP
{
    class SecurityLevelMatcher
    {
        private int mSecurityLevel;
        private string mName;
        private List<Regex> mRules = new List<Regex>();

        public SecurityLevelMatcher(string name)
        {
            mName = name;
        }

        public string Name
        {
            get { return mName; }
        }

        public bool Enable()
        {
            return (mRules.Count > 0);
        }

        public int GetSecurityLevel()
        {
            return mSecurityLevel;
        }

        // convert wildcard to regex
        private static string WildcardToRegex(string pattern)
        {
            // E.g. " *.DOC " becomes "^.*\.doc$": Regex.Escape turns * and ? into \* and \?, which
            // are then rewritten as .* and a single dot.
            return "^" + Regex.Escape(pattern.ToLower().Trim()).
                Replace("\\*", ".*").Replace("\\?", ".") + "$";
        }

        /// <summary>
        /// Format is "level|pattern|pattern...", e.g. "3|*.doc|report?.xls" gives level 3 with two
        /// rules. A non-numeric first field makes Convert throw out of this method. A second call
        /// overwrites the level and adds more rules.
        /// </summary>
        public bool ParseRules(string rules)
        {
            if (rules.Length == 0)
            {
                return false;
            }

            DebugMgr.Info("[機密等級{0}]parse security level rules => {1}",
                mName, rules);

            string[] rule_pattens = rules.Split('|');
            if (rule_pattens.Length < 2)
            {
                DebugMgr.Error("[機密等級{0}]rules error!!! (strs.size() < 2)",
                    mName);

                return false;
            }

            mSecurityLevel = System.Convert.ToInt32(rule_pattens[0]);

            for (int i = 1; i < rule_pattens.Length; i++)
            {
                mRules.Add(new Regex(WildcardToRegex(rule_pattens[i])));
            }

            return true;
        }

        /// <summary>
        /// The lowercased name is tried against each anchored rule, so a rule must cover the whole
        /// name.
        /// </summary>
        public bool IsMatch(String filename)
        {
            for (int i = 0; i < mRules.Count; i++)
            {
                if (mRules[i].IsMatch(filename.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// E.g. "[Secret][3]^.*\.doc$;^report.\.xls$".
        /// </summary>
        public override String ToString()
        {
            String text = String.Format("[{0}][{1}]", mName, mSecurityLevel);
            for (int i = 0; i < mRules.Count; i++)
            {
                text += mRules[i].ToString();
                if (i != mRules.Count - 1)
                {
                    text += ";";
                }
            }
            return text;
        }
    }
}
