/*
 * Keeps an ordered list of license ID strings loaded from a versioned file and appends new IDs
 * without duplicates. The constructor loads immediately from Global.ReturnList_Path. returnList
 * keeps the order used when writing, while returnTable gives quick duplicate checks on the same
 * strings. saveIni rewrites the whole file through DESFileCtrl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    public class ReturnListCtrl : ConfigCtrl
    {
        public List<String> returnList = new List<String>();
        /// <summary>
        /// Holds the same strings as returnList, each as both key and value, so the two collections
        /// must always be changed together.
        /// </summary>
        public Hashtable returnTable = new Hashtable();

        public ReturnListCtrl()
        {
            iniFileName = Global.ReturnList_Path;
            readIni();
        }

        /// <summary>
        /// Returns false and changes nothing when the ID is already present; otherwise adds it to
        /// both collections.
        /// </summary>
        public bool addLicenseID(String licenseID)
        {
            if (returnTable.ContainsKey(licenseID))
            {
                return false;
            }

            returnTable.Add(licenseID, licenseID);
            returnList.Add(licenseID);
            return true;
        }

        public void readIni()
        {
            DESFileCtrl fileCtrl = new DESFileCtrl();
            readIni(fileCtrl);
        }

        public void saveIni()
        {
            DESFileCtrl fileCtrl = new DESFileCtrl();
            writeIni(fileCtrl);
        }

        public int readIni(FileCtrl fileCtrl)
        {
            if (fileCtrl.initForRead(iniFileName) != 0)
            {
                return -1;
            }
            this.fileType = fileCtrl.fileType;

            String readLine = fileCtrl.readLineSource();
            if (readLine == null)
            {
                fileCtrl.close();
                return -1;
            }
            if (readLine != Global.ReturnList_Version)
            {
                fileCtrl.close();
                return -1;
            }

            readLine = fileCtrl.readLine();
            // Every line after the version header is taken as an ID, including empty lines; no
            // comment lines are skipped.
            while (readLine != null)
            {
                returnList.Add(readLine);
                returnTable.Add(readLine, readLine);
                readLine = fileCtrl.readLine();
            }

            fileCtrl.close();
            return 0;
        }

        public int writeIni(FileCtrl fileCtrl)
        {
            if (fileCtrl.initForWrite(iniFileName) != 0)
            {
                return -1;
            }

            // The version line is followed directly by the IDs in list order, with no blank
            // separator line.
            fileCtrl.writeLineSource(Global.ReturnList_Version);

            foreach (String str in returnList)
            {
                fileCtrl.writeLine(str);
            }

            fileCtrl.close();
            return 0;
        }
    }

}
