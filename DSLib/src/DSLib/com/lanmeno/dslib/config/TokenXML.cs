/*
 * Loads token names from tokens.xml in the program config folder into a table keyed by each Token
 * element's id attribute, with its text as the value. getTokenName reads only that table, so
 * loadXML must run before it.
 */
using System;
using System.Collections;
using System.Xml;

namespace DSLib.com.lanmeno.dslib.config
{
    public class TokenXML
    {
        public static String TokenXML_Name = "tokens.xml";
        private XmlDocument xmlDoc;
        private DSLib dsLib;
        private Hashtable tokenTable;
        

        public TokenXML(DSLib lib)
        {
            dsLib = lib;
            tokenTable = new Hashtable();
        }


        public void loadXML()
        {
            // Emptied before loading, so a failed load leaves only tokens read before the failure.
            tokenTable.Clear();
            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.Load(dsLib.getOwner().getProgramConfigPath(TokenXML_Name));
                XmlNodeList tokenNodes = xmlDoc.GetElementsByTagName("Token");
                if (tokenNodes == null || tokenNodes.Count == 0)
                {
                    return;
                }

                foreach (XmlNode node in tokenNodes)
                {
                    String id = node.Attributes["id"].Value;
                    String value = node.InnerText;
                    // A repeated id makes Add throw, and later tokens are then skipped.
                    tokenTable.Add(id, value);
                }
            }
            catch (Exception ex)
            {
                dsLib.logException(ex);
            }
        }

        
        public String getTokenName(int token)
        {
            // Looks up token written in decimal, so 5 becomes "5"; a missing token gives null.
            return (String)tokenTable[token + ""];
        }

    }
}
