using System;

using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.deploy
{
    public abstract class DSPlugInBase:DSPlugInInterface

    {
        public abstract String PlugInName { get; }
        public abstract DSPlugInResult runPlugIn(params Object[] args);

        public String getUserTmpFilePath(String name)
        {
            return GUtilCtrl.getInstance().getUserTmpPath(name);
        }
        public String getUserConfigFilePath(String name)
        {
            return GUtilCtrl.getInstance().getUserSettingPath(name);
        }

        public String getUserLogFilePath(String name)
        {
            return GUtilCtrl.getInstance().getUserLogPath(name);
        }


        public String getDSClientFilePath(String name)
        {
            return GUtilCtrl.getInstance().getBelroVioPath(name);
        }

        public String getDSClientConfigFilePath(String name)
        {
            return GUtilCtrl.getInstance().getConfigPath(name);
        }

        public void log(String msg)
        {
            Logger.getInstance().logMsg(msg);
        }

        public void log(Exception ex)
        {
            Logger.getInstance().logException(ex);
        }
    }
}
