using System;

using DSClientProxy.com.lanmeno.dsclient.proxy.form;
using DSShared.com.lanmeno.dsclient.util;

namespace DSClientProxy.com.lanmeno.dsclient.proxy
{
    static class Program
    {
        /// <summary>
        /// Starts the proxy, then shows its debug window on the debug-window thread, which runs the
        /// window's messages from then on.
        /// </summary>
        static void Main(string[] args)
        {
            Global.checkAndMakeDefaultDirectory(false);
            GUICtrl ctrl = GUICtrl.getInstance();
            ctrl.startProxy();

            DebugForm form = new DebugForm();
            form.initDebugForm();
            ctrl.debugForm = form;
            new DebugFormThread(form).startThread();
        }
    }
}
