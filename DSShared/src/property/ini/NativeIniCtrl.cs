using System;
using System.Collections;
using System.Text;

namespace DSShared.com.lanmeno.dsclient.property.ini
{
    /// <summary>
    /// INI file access through the Windows profile functions. getInstance() reads and writes in
    /// the system's default encoding, getInstance(encoding) in the one named.
    /// </summary>
    public abstract class NativeIniCtrl
    {
        private static NativeIniCtrl thisInstance = null;
        private static Hashtable encodeInstances = new Hashtable();

        public static NativeIniCtrl getInstance()
        {
            if (thisInstance == null)
                thisInstance = new NativeIniCtrl_Encode(Encoding.Default.WebName);
            return thisInstance;
        }

        public static NativeIniCtrl getInstance(string encode)
        {
            lock (encodeInstances)
            {
                NativeIniCtrl ctrl = (NativeIniCtrl)encodeInstances[encode];
                if (ctrl == null)
                {
                    ctrl = new NativeIniCtrl_Encode(encode);
                    encodeInstances[encode] = ctrl;
                }
                return ctrl;
            }
        }

        /// <summary>
        /// A null val deletes the key, a null key the whole section.
        /// </summary>
        public abstract void writePrivateProfileString(string section, string key, string val, string filePath);

        public abstract string getPrivateProfileString(string section, string key, string def, string fileName, int size = 1024);

        /// <summary>
        /// The section names of the file, null when it has none.
        /// </summary>
        public abstract string[] getPrivateProfileSectionNames(string lpFileName, uint size = 327670);

        /// <summary>
        /// The "key=value" entries of the section, null when the file or the section is missing.
        /// </summary>
        public abstract string[] getPrivateProfileSection(string lpAppName, string lpFileName, uint size = 327670);
    }
}
