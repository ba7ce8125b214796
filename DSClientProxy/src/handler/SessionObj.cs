using System;
using System.Drawing;

using Fiddler;

namespace DSClientProxy.com.lanmeno.dsclient.proxy.handler
{
    /// <summary>
    /// One row of the debug window: a session that went through the proxy and the handler that
    /// took it (null when it was let through without one).
    /// </summary>
    public class SessionObj
    {
        public Session oS;
        public SessionHandler sessionHandler;
        private int no;
        private DateTime time;

        public SessionObj(int no, Session oS, SessionHandler sessionHandler)
        {
            this.no = no;
            this.oS = oS;
            this.sessionHandler = sessionHandler;
            this.time = DateTime.Now;
        }

        public int getNo()
        {
            return no;
        }

        public String getProc()
        {
            return oS.LocalProcess;
        }

        public String getAction()
        {
            return sessionHandler == null ? "ByPass" : sessionHandler.getAction();
        }

        public String getTime()
        {
            return time.ToString("HH:mm:ss.fff");
        }

        public int getResult()
        {
            return oS.responseCode;
        }

        public String getURL()
        {
            return oS.fullUrl;
        }

        public String getActionDetail()
        {
            return sessionHandler == null ? "ByPass" : sessionHandler.getActionDetail(oS);
        }

        /// <summary>Answered sessions are green, redirects yellow, failed ones (4xx, 5xx, none) red.</summary>
        public Color getBgColor()
        {
            if (oS.responseCode >= 200 && oS.responseCode < 300)
                return Color.Honeydew;
            if (oS.responseCode >= 300 && oS.responseCode < 400)
                return Color.LightYellow;
            return Color.MistyRose;
        }
    }
}
