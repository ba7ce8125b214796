using System;
using System.IO;
using System.Xml.Serialization;

namespace DSShared.com.lanmeno.dsclient.property.appxml
{
    /// <summary>
    /// One application policy kept as an XML file in .config\appxml (the agent's simulated
    /// policies): the program path and the file extensions it may open, with its access flags.
    /// </summary>
    [Serializable]
    public class SimpleAppXml
    {
        public string packageID;
        public string packageName;
        public string path;
        public string ext;
        public bool childproc;
        public bool decryption;
        public bool simulate;
        public long simulateAcl;

        public void loadFromXml(string filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SimpleAppXml));
            SimpleAppXml xml;
            using (FileStream fs = File.OpenRead(filename))
            {
                xml = (SimpleAppXml)serializer.Deserialize(fs);
            }
            this.packageID = xml.packageID;
            this.packageName = xml.packageName;
            this.path = xml.path;
            this.ext = xml.ext;
            this.childproc = xml.childproc;
            this.decryption = xml.decryption;
            this.simulate = xml.simulate;
            this.simulateAcl = xml.simulateAcl;
        }

        public void saveToXml(string filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SimpleAppXml));
            using (FileStream fs = new FileStream(filename, FileMode.Create))
            {
                serializer.Serialize(fs, this);
            }
        }
    }
}
