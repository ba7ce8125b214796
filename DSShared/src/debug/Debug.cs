using System;

namespace DSShared.com.lanmeno.dsclient.debug
{
    public class Debug
    {
        private IDebug debugInstance = null;
        public static Debug thisInstance;
        public static Debug getInstance()
        {
            if (thisInstance == null)
            {
                thisInstance = new Debug();
            }
            return thisInstance;
        }
        public Debug() { 
        
        }

        public void setDebug(IDebug d)
        {
            debugInstance = d;
        }

        public bool isDebug()
        {
            if (debugInstance == null) { 
                return false;
            }
            return debugInstance.isDebug();
        }

        public void debug(ConsoleColor c, String str)
        {
            if (debugInstance != null)
            {
                debugInstance.debug(c, str);
            }
        }

        public void debug(ConsoleColor c,String format,params Object[] param){
            if (debugInstance != null)
            {
                String str = String.Format(format, param);
                this.debug(c, str);
            }
        }

        public void debug(String str)
        {
            if (debugInstance != null)
            {
                debugInstance.debug(str);
            }
        }

        public void debug(String format, params Object[] param)
        {
            if (debugInstance != null)
            {
                String str = String.Format(format, param);
                this.debug(str);
            }
        }
        public void writeException(Exception ex)
        {
            if (debugInstance != null)
            {
                debugInstance.writeException(ex);
            }
        }
    }

}
