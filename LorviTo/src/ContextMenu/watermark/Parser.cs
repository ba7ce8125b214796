/*
 * Holds two ordered groups of placeholder handlers and applies each group as one pass. firstParse
 * expands machine and user values plus %N%, and dynamicPsrse expands clock values. Each pass
 * returns true if any handler replaced something.
 */
using System;
using System.Collections.Generic;

namespace LorviTo.ContextMenu.watermark
{
    public class Parser
    {
        /// <summary>
        /// Handlers run in list order on the same string, so text inserted by an earlier handler is
        /// seen by later handlers and by the later pass.
        /// </summary>
        private List<ElementParser> firstParser = new List<ElementParser>();
        private List<ElementParser> dynamicPsrser = new List<ElementParser>();

        public Parser()
        {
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
        }

        public bool firstParse(ref String src)
        {
            bool res = false;
            foreach (ElementParser eParser in firstParser)
            {
                // Every handler runs even after an earlier one succeeded; res stays true once any
                // replacement occurs.
                res = eParser.replacePattern(ref src) ? true : res;
            }

            return res;
        }

        public bool dynamicPsrse(ref String src)
        {
            bool res = false;
            foreach (ElementParser eParser in dynamicPsrser)
            {
                res = eParser.replacePattern(ref src) ? true : res;
            }

            return res;
        }
        
    }
}
