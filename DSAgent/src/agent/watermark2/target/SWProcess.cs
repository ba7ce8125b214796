using System;
using System.Collections.Generic;
using DSAgent.com.lanmeno.dsclient.debug;
using DSShared.com.lanmeno.dsclient.property.config;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2.target
{
    /// <summary>
    /// A policy process with the main windows a scan found for it.
    /// </summary>
    public class SWProcess
    {
        public ISWPolicyProcess swPolicyProcess;
        public List<SWMain> mainList = new List<SWMain>();

        public SWProcess(ISWPolicyProcess pp)
        {
            this.swPolicyProcess = pp;
        }

        public static SWProcess FactorySWProcess(ISWPolicyProcess pp)
        {
            return new SWProcess(pp);
        }

        public bool IsSupportSCysatoFrame()
        {
            return ScreenListCtrl.getInstance().isSupportCysatoFrame(swPolicyProcess.getProcessNameExe());
        }

        public SWMain factorySWMain(SWindowList list, IntPtr wnd, int zOrder)
        {
            return new SWMain(this, list, wnd, zOrder);
        }

        public void addMainWnd(SWMain swMain)
        {
            mainList.Add(swMain);
        }

        /// <summary>
        /// The process's topmost main window is its foreground one.
        /// </summary>
        public void prepareSWProcess()
        {
            SWMain top = null;
            foreach (SWMain m in mainList)
            {
                if (top == null || m.zOrder < top.zOrder)
                {
                    top = m;
                }
            }
            if (top != null)
            {
                top.setSWProcessForeMainWnd();
            }
        }

        /// <summary>
        /// The targets in paint order: the foreground target first (it is drawn last, on top).
        /// </summary>
        public List<SWTarget> getPaintTargetOrder(List<SWTarget> targetList)
        {
            List<SWTarget> order = new List<SWTarget>();
            foreach (SWTarget t in targetList)
            {
                if (t.isSWForeTargetWnd || t.isSWProcessForeTargetWnd)
                {
                    order.Add(t);
                }
            }
            foreach (SWTarget t in targetList)
            {
                if (!order.Contains(t))
                {
                    order.Add(t);
                }
            }
            return order;
        }

        public void dumpTargetWindow()
        {
            DebugConsole.debug(DebugConsole.debugColor, "SWProcess [" + swPolicyProcess.getProcessNameExe() + "/" + swPolicyProcess.getProcessID() + "]");
            foreach (SWMain m in mainList)
            {
                m.dumpTargetWindow();
            }
        }

        public void dumpTargetWindow(DumpFile dumpFile)
        {
            dumpFile.dumpMsg("SWProcess [" + swPolicyProcess.getProcessNameExe() + "/" + swPolicyProcess.getProcessID() + "]");
            foreach (SWMain m in mainList)
            {
                m.dumpTargetWindow(dumpFile);
            }
        }
    }
}
