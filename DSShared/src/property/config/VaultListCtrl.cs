/*
 * Loads a versioned file of vault definitions into fsVaultList, parsing each usable line with the
 * FSVault string constructor. getInstance holds one shared, lazily loaded instance, and
 * createInstance builds a separate instance for another path. Lines that FSVault fails to parse
 * are logged and skipped, so one bad line does not stop the rest from loading.
 */
using System;
using System.Collections.Generic;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    public class VaultListCtrl : ConfigCtrl
    {
        public static Object VaultListCtrl_GetInstance_Lock = new Object();
        public static VaultListCtrl thisInstance = null;
        public static VaultListCtrl getInstance()
        {
            lock (VaultListCtrl_GetInstance_Lock)
            {
                if (thisInstance == null)
                {
                    thisInstance = new VaultListCtrl();
                    thisInstance.readIni();
                }
                return thisInstance;
            }
        }

        /// <summary>
        /// The returned instance is not cached and does not replace the shared one.
        /// </summary>
        public static VaultListCtrl createInstance(String configFilename)
        {
            VaultListCtrl extCtrl = new VaultListCtrl();
            extCtrl.iniFileName = configFilename;
            extCtrl.readIni();
            return extCtrl;
        }

        public List<FSVault> fsVaultList = new List<FSVault>();


        public VaultListCtrl()
        {
            iniFileName = Global.VaultList_Path;
        }

        public void readIni()
        {
            DESFileCtrl fileCtrl = new DESFileCtrl();
            readIni(fileCtrl);
        }

        /// <summary>
        /// Returns -1 for an unreadable, empty, or wrong-version file. The list is cleared only
        /// after the header check passes, so a failed reload keeps the earlier vaults.
        /// </summary>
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
            if (readLine != Global.VaultList_Version)
            {
                fileCtrl.close();
                return -1;
            }
            fsVaultList.Clear();

            readLine = fileCtrl.readLine();
            while (readLine != null)
            {
                try
                {
                    // Skips empty lines, one-character lines and lines starting with "//". Unlike
                    // the other lists, lines starting with two backslashes are parsed here.
                    if ((readLine.Length != 0) && (readLine.Length != 1) && (!readLine.StartsWith("//")))
                    {
                        FSVault action = new FSVault(readLine);
                        fsVaultList.Add(action);
                    }
                }
                catch (Exception ex)
                {
                    Logger.getInstance().logException(ex);
                }

                readLine = fileCtrl.readLine();
            }

            fileCtrl.close();
            return 0;
        }

    }
}
