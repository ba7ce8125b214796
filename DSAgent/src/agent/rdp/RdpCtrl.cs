using System;
using System.Collections.Generic;
using DSAgent.com.lanmeno.dsclient.agent.policy;
using DSAgent.com.lanmeno.dsclient.debug;

namespace DSAgent.com.lanmeno.dsclient.agent.rdp
{
    /// <summary>
    /// A frame window (class "CysatoRdpFrame_&lt;handle&gt;") the agent keeps around a remote
    /// desktop window of a policy process.
    /// </summary>
    public class RdpFrame
    {
        public IntPtr frameWnd;
        public IntPtr targetWnd;
        public PolicyProcess policyProcess;
    }

    /// <summary>
    /// The remote-desktop frames the agent keeps.
    /// </summary>
    public class RdpFrameCtrl
    {
        public List<RdpFrame> frameList = new List<RdpFrame>();

        public void dumpCysatoFrameList()
        {
            lock (frameList)
            {
                DebugConsole.debug(DebugConsole.debugColor, "CysatoRdpFrame Count:" + frameList.Count);
                int i = 0;
                foreach (RdpFrame f in frameList)
                {
                    DebugConsole.debug(DebugConsole.debugColor, String.Format("{0}. Frame[{1}] Target[{2}] ({3}/{4})",
                        i++, f.frameWnd.ToString("X8"), f.targetWnd.ToString("X8"), f.policyProcess.processName, f.policyProcess.pid));
                }
            }
        }
    }

    /// <summary>
    /// Remote desktop control: the frames of the policy processes follow their active rights.
    /// </summary>
    public class RdpCtrl
    {
        public RdpFrameCtrl frameCtrl = new RdpFrameCtrl();

        /// <summary>
        /// A policy process's active rights changed; its frames are redrawn for them.
        /// </summary>
        public void policyProcessAclChange(PolicyProcess pp)
        {
            lock (frameCtrl.frameList)
            {
                foreach (RdpFrame f in frameCtrl.frameList)
                {
                    if (f.policyProcess == pp)
                    {
                        DebugConsole.debug(DebugConsole.debugColor, "[RdpCtrl] 行程 ({0}/{1}) 權限變更 {2}.", pp.processName, pp.pid, DSShared.com.lanmeno.dsclient.util.Global.getACLDebugStr(pp.acl));
                    }
                }
            }
        }
    }
}
