/*
 * Downloads patch files from a remote file service and swaps them into the patcher's directory,
 * keeping each replaced file under a numbered backup name. initPatch must run first. It fills the
 * connection fields from the settings and sets the shared ClientStub protocol that the list and
 * download calls use. doPatchByFullPath lists a remote folder, stages each child in the temp
 * folder and hands it to patchFile, which asks getPatchFilename for the backup name.
 */
using System;
using System.IO;
using ClientStub_CSharp;
using ClientStub_CSharp.com.lanmeno.clientstub.server;
using ClientStub_CSharp.com.lanmeno.clientstub.server.data;
using DSPatcher.com.lanmeno.dsclient.patcher.util;
using DSShared.com.lanmeno.dsclient.property;
using DSShared.com.lanmeno.dsclient.util;

namespace DSPatcher.com.lanmeno.dsclient.patcher {
    public class BasePatchCtrl {

        public DSSettingCtrl dsSettingCtrl;
        public string dlpIP;
        public int dlpPort;
        public string webPath;

        public virtual void initPatch() {
            dsSettingCtrl = new DSSettingCtrl(PatchGlobal.CurrentDirectory);
            // Only the first configured server entry supplies both the address and the port.
            dlpIP = (dsSettingCtrl.servers [0] as ServerIP).ip;
            dlpPort = (dsSettingCtrl.servers [0] as ServerIP).port;
            ClientStub.HttpProtocolStr = dsSettingCtrl.init_Protocol;
            webPath = dsSettingCtrl.getWebPath();
        }

        public void doPatchByFullPath(string fullPath) {
            FSListPathAPI listPathApi = new FSListPathAPI (dlpIP, dlpPort, webPath, fullPath);
            listPathApi.doPost ();

            foreach (DSItem child in listPathApi.children) {
                // Removes any staged copy left from an earlier run before downloading.
                string tmpPatchedFilePath = PatchGlobal.getTmpPath (child.Name);
                if (File.Exists (tmpPatchedFilePath)) {
                    File.Delete (tmpPatchedFilePath);
                }
                FSDownloadFileAPI.Download (dlpIP, dlpPort, webPath, child.FullPath, tmpPatchedFilePath);
                // Each child is placed by its name directly in CurrentDirectory, so the remote
                // subfolder structure is not kept.
                patchFile (tmpPatchedFilePath, PatchGlobal.getFile (child.Name));
            }
        }

        public void patchFile(string tmpFile, string dsFile) {
            Console.WriteLine ("Patch: " + dsFile);
            if (File.Exists (dsFile)) {
                // The existing file is moved aside first because File.Move throws when the target
                // already exists.
                string patchFilename = getPatchFilename (dsFile);
                File.Move (dsFile, patchFilename);
            }
            File.Move (tmpFile, dsFile);
        }

        public string getPatchFilename(string dsFile) {
                // Tries name.patch.1, then .2 and so on, and returns the first name that is absent
                // or could be deleted. For example, if .patch.1 still exists after a failed
                // delete, .patch.2 is checked next.
                int count = 1;
                string patchFile = dsFile + ".patch." + (count++);
                while (File.Exists(patchFile)) {
                    try {
                        File.Delete(patchFile);
                    } catch (Exception) {
                        //Exception Ignored
                    }
                    //Check re-exist patch file
                    if (File.Exists (patchFile)) {
                    patchFile = dsFile + ".patch." + (count++);
                    } else {
                        return patchFile;
                    }
                }
                return patchFile;
        }
    }
}
