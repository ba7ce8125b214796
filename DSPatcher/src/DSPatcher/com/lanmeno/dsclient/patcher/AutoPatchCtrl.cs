using System;
using ClientStub_CSharp.com.lanmeno.clientstub.server;

namespace DSPatcher.com.lanmeno.dsclient.patcher {
    /// <summary>
    /// The agent's automatic patch (--auto): the files the management server holds for this agent
    /// version, under ${DLPClientConfig5}/patch/&lt;AgentVersion&gt;, replace the installed ones.
    /// </summary>
    public class AutoPatchCtrl : BasePatchCtrl {
        public void doPatch_CurrentVer() {
            string fullPath = "${DLPClientConfig5}/patch/" + dsSettingCtrl.getAgentVersion ();
            FSExistPathAPI existPathApi = new FSExistPathAPI (dlpIP, dlpPort, webPath, fullPath);
            existPathApi.doPost ();
            if (existPathApi.isExist) {
                doPatchByFullPath (fullPath);
                return;
            }
            Console.WriteLine ("Can not find the patch of the version (" + dsSettingCtrl.getAgentVersion () + ")");
        }
    }
}
