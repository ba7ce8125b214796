using System;
using System.Collections.Generic;

using Fiddler;

namespace DSClientProxy.com.lanmeno.dsclient.proxy.handler
{
    /// <summary>
    /// Hands each completed proxy session to its handler and, while a debug session runs, keeps it
    /// as a row of the debug window.
    /// </summary>
    public class SessionHandlerMgr
    {
        private readonly List<SessionObj> sessions = new List<SessionObj>();
        private readonly SessionHandler forwardHandler = new SessionHandler();
        private bool isDebugSession = false;
        private int sessionNo = 0;

        public SessionHandlerMgr()
        {
            FiddlerApplication.AfterSessionComplete += event_AfterSessionComplete;
        }

        public void startDebugSession()
        {
            isDebugSession = true;
        }

        public void stopDebugSession()
        {
            isDebugSession = false;
        }

        /// <summary>The kept sessions, oldest first, as a copy the caller may keep.</summary>
        public List<SessionObj> allSessionList
        {
            get
            {
                lock (sessions)
                    return new List<SessionObj>(sessions);
            }
        }

        public void cleanAllSession()
        {
            lock (sessions)
                sessions.Clear();
        }

        private void event_AfterSessionComplete(Session oS)
        {
            GUICtrl ctrl = GUICtrl.getInstance();
            if (!isDebugSession)
                return;
            SessionObj so;
            lock (sessions)
            {
                so = new SessionObj(++sessionNo, oS, ctrl.g_ByPassAll ? null : forwardHandler);
                sessions.Add(so);
            }
            if (ctrl.g_logRequestBuffer)
                GUICtrl.debug("[" + so.getNo() + "] request body: " + oS.GetRequestBodyAsString());
            if (ctrl.g_logResponseBuffer)
                GUICtrl.debug("[" + so.getNo() + "] response body: " + oS.GetResponseBodyAsString());
            try
            {
                if (ctrl.debugForm != null)
                    ctrl.debugForm.event_SessionAdd(so);
            }
            catch (Exception ex)
            {
                GUICtrl.writeException(ex);
            }
        }
    }
}
