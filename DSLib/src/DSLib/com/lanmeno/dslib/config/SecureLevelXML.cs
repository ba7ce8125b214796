/*
 * Loads security-level names from seculvls.xml in the program config folder into a table keyed by
 * each SecuLvl element's id attribute, with the element's text as the value. getSecureLevelName
 * reads only that table, so loadXML must run first.
 */
using System;
using System.Collections;
using System.Xml;

namespace DSLib.com.lanmeno.dslib.config
{
    public class SecureLevelXML
    {
        public static String SecureLevelXML_Name = "seculvls.xml";
        private XmlDocument xmlDoc;
        private DSLib dsLib;
        private Hashtable slTable;


        public SecureLevelXML(DSLib lib)
        {
            dsLib = lib;
            slTable = new Hashtable();
        }


        public void loadXML()
        {
            // Cleared first, so a failed load leaves only the entries read before the failure.
            slTable.Clear();
            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.Load(dsLib.getOwner().getProgramConfigPath(SecureLevelXML_Name));
                XmlNodeList slNodes = xmlDoc.GetElementsByTagName("SecuLvl");
                if (slNodes == null || slNodes.Count == 0)
                {
                    return;
                }

                foreach (XmlNode node in slNodes)
                {
                    String id = node.Attributes["id"].Value;
                    String value = node.InnerText;
                    // Add throws on a repeated id, and the catch then drops every level after it.
                    slTable.Add(id, value);
                }
            }
            catch (Exception ex)
            {
                dsLib.logException(ex);
            }
        }

        public String getSecureLevelName(int sl)
        {
            // The key is sl written in decimal, so 2 looks up "2"; an unknown level gives null.
            return (String)slTable[sl + ""];
        }

    }
}
