using System;
using System.Xml;
using System.IO;
using System.Collections;

namespace DSDeployService.com.lanmeno.deploy.wjip.xml
{
    /// <summary>
    /// Maps the security-level ids to names and back, as read from seculvls.xml; the id is kept as
    /// a string.
    /// </summary>
    public class SecureLevelXML
    {
        public static string SecureLevelXML_Name = "seculvls.xml";

        private string seculvlsFilename;
        private XmlDocument xmlDoc;
        private Hashtable /*id, name*/slTable;
        private Hashtable /*name, id*/slNameTable;

        public SecureLevelXML(string filename)
        {
            seculvlsFilename = filename;
            slTable = new Hashtable();
            slNameTable = new Hashtable();
        }

        /// <summary>
        /// A missing file leaves both tables empty, so every label later counts as unknown.
        /// </summary>
        public void loadXML()
        {
            slTable.Clear();
            slNameTable.Clear();

            if(!File.Exists(seculvlsFilename))
            {
                return;
            }

            xmlDoc = new XmlDocument();
            // A null XmlResolver stops the document from loading external entities or DTDs.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(seculvlsFilename);

            XmlNodeList secureLevelNodelist = xmlDoc.GetElementsByTagName("SecuLvl");
            if (secureLevelNodelist == null || secureLevelNodelist.Count == 0)
                return;

            foreach (XmlNode node in secureLevelNodelist)
            {
                // A SecuLvl element without an id attribute throws here; a duplicate id or name
                // makes Hashtable.Add throw, leaving the tables partly filled.
                string id = node.Attributes["id"].Value;
                string name = node.InnerText.Trim();

                slTable.Add(id, name);

                slNameTable.Add(name, id);
            }
        }

        public string getSecureLevelName(int sl)
        {
            // The lookup key is the decimal string of the id, matching how loadXML stores it, so 5
            // looks up "5".
            return (string)this.slTable[sl + ""];
        }

        public bool isContainsName(string name)
        {
            return this.slNameTable.ContainsKey(name);
        }

        public int getSecureLevelID(string name)
        {
            if (this.slNameTable.ContainsKey(name))
            {
                return Convert.ToInt32((string)this.slNameTable[name]);
            }
            else
                return -1;
        }
    }
}
