/*
 * Reads a route configuration file through a FileCtrl, checks its version header, and indexes each
 * accepted line both in a flat list and in a table keyed by lowercased process name. getInstance
 * lazily creates and loads one shared instance under a lock, while createInstance builds an
 * uncached instance that reads another file. readIni must run before lookups find anything; until
 * then the table is empty and lookups return null. Each table list holds the same RouteSetting
 * objects as the flat list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    /// <summary>
    /// Loads routes as "process=targetIP=gatewayIP" lines. A process can have several routes, kept
    /// in file order.
    /// </summary>
    public class RouteSettingCtrl : ConfigCtrl
    {

        public static Object RouteSettingCtrl_GetInstance_Lock = new Object();
        public static RouteSettingCtrl thisInstance = null;
        /// <summary>
        /// Creation and loading both happen inside the lock, so concurrent first calls get one
        /// instance; a failed read still caches that instance with no routes.
        /// </summary>
        public static RouteSettingCtrl getInstance()
        {
            lock (RouteSettingCtrl_GetInstance_Lock)
            {
                if (thisInstance == null)
                {
                    thisInstance = new RouteSettingCtrl();
                    thisInstance.readIni();
                } 
                return thisInstance;
            }
        }

        /// <summary>
        /// iniFileName is replaced after the constructor sets the default path and before readIni,
        /// which reads from it.
        /// </summary>
        public static RouteSettingCtrl createInstance(String configFilename)
        {
            RouteSettingCtrl uiCtrl = new RouteSettingCtrl();
            uiCtrl.iniFileName = configFilename;
            uiCtrl.readIni();
            return uiCtrl;
        }

        /// <summary>
        /// routeList keeps every accepted line in file order, and routeTable groups the same
        /// objects by process name.
        /// </summary>
        private List<RouteSetting> routeList = new List<RouteSetting>();
        private Hashtable routeTable = new Hashtable();

        public RouteSettingCtrl()
        {
            iniFileName = Global.RouteSettng_Path;
        }

        public void readIni()
        {
            DESFileCtrl fileCtrl = new DESFileCtrl();
            readIni(fileCtrl);
        }

        public int readIni(FileCtrl fileCtrl)
        {
            // A nonzero initForRead result returns -1 before fileType is set, so fileType keeps
            // its previous value.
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
            // The version check comes before the clear, so a rejected file keeps the previous
            // routes.
            if (readLine != Global.RouteSettng_Version)
            {
                fileCtrl.close();
                return -1;
            }

            routeList.Clear();
            routeTable.Clear();

            readLine = fileCtrl.readLine();
            while (readLine != null)
            {
                // A line that throws is logged and skipped, so one bad line does not stop the rest
                // of the file from loading.
                try
                {
                    if ((readLine.Length != 1) && (!readLine.StartsWith("\\\\")) && (!readLine.StartsWith("//")))
                    {
                        // A line without exactly two '=' still gets added, with empty fields
                        // grouped under the process name "".
                        RouteSetting setting = new RouteSetting(readLine);
                        routeList.Add(setting);

                        // Example: "a.exe=t1=g1" then "A.EXE=t2=g2" both go under the key "a.exe",
                        // in that order.
                        if (routeTable.ContainsKey(setting.processName))
                        {
                            List<RouteSetting> list = routeTable[setting.processName] as List<RouteSetting>;
                            list.Add(setting);
                        }
                        else
                        {
                            List<RouteSetting> list = new List<RouteSetting>();
                            list.Add(setting);
                            routeTable.Add(setting.processName, list);
                        }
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

        /// <summary>
        /// The name is lowercased to match the stored keys. Returns null, not an empty list, when
        /// no route exists.
        /// </summary>
        public List<RouteSetting> getRouteSettingByProcessName(String processName)
        {
            if (routeTable.ContainsKey(processName.ToLower()))
            {
                // The stored list itself is returned, so changes made by the caller alter the
                // table.
                return routeTable[processName.ToLower()] as List<RouteSetting>;
            }
            return null;
        }
    }

    public class RouteSetting
    {
        public String processName = "";
        public String targetIP = "";
        public String gatewayIP = "";

        public RouteSetting(String str)
        {
            String[] processArray = str.Split("=".ToCharArray());
            // Splitting on '=' must give exactly three parts; "p=t" or "p=t=g=x" leave every field
            // empty.
            if (processArray.Length == 3)
            {
                processName = processArray[0].ToLower();
                targetIP = processArray[1];
                gatewayIP = processArray[2];
            }
        }
    }
}
