using System;
using System.IO;
using DSShared.com.lanmeno.dsclient.@file;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.util;
using DSShared.com.lanmeno.dsclient.util;
using MINOZA;
using MINOZA.Headers;
using Logger = DSBatchTool.com.lanmeno.dsclient.dsbatch.util.Logger;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch.job
{
    /// <summary>
    /// Batch job that moves protected files to the private key given on the command line, in
    /// place, keeping their header. Files already under that key and control payload files are
    /// skipped.
    /// </summary>
    public class Job_ChangeKey : Job_Base
    {
        public string endFile;

        public int success;

        public override void loadJobFromIni(string section, string filename)
        {
            base.loadJobFromIni(section, filename);

            endFile = BatchIniCtrl.getInstance().iniApi.getPrivateProfileString(section, "EndFile", "", filename, 1024);
        }

        /// <summary>
        /// Finished when the folder or working marker file has Completed=1.
        /// </summary>
        public override bool checkEnd()
        {
            if (base.checkEnd()) return true;

            foreach (string endFilePath in new string[] { this.path + "\\" + this.endFile, Global.getWorkingBatchEndFile(this.endFile) })
            {
                if (System.IO.File.Exists(endFilePath) &&
                    BatchIniCtrl.getInstance().iniApi.getPrivateProfileString(this.jobName, "Completed", "0", endFilePath, 1024) == "1")
                {
                    return true;
                }
            }

            return false;
        }

        public override bool countFile(FileData fileData)
        {
            return true;
        }

        /// <summary>
        /// Returns 0 when the key was changed, 1 on failure or missing key, and 2 when the file is
        /// not a candidate.
        /// </summary>
        public override int scanFile(FileData fileData)
        {
            if (!isSecuFile(fileData)) return 2;

            DTFileHeader dtHeader = FileFormat.GetHeaderEx(fileData.Path);

            if (dtHeader.Payload != null)
            {
                DT_PAYLOAD_TYPE payloadType = dtHeader.Payload.GetPayloadType();

                if (payloadType == DT_PAYLOAD_TYPE.OBJECT_APP_CONTROL ||
                   payloadType == DT_PAYLOAD_TYPE.OBJECT_EXCEPT_CONTROL ||
                    payloadType == DT_PAYLOAD_TYPE.OBJECT_EXCEPT_CONTROL_V2)
                {
                    return 2;
                }
            }

            string privateKey = GUICtrl.getInstance().iniCtrl.cmd_privateKey;
            if (privateKey == null || privateKey.Length == 0)
            {
                return 1;
            }

            if (dtHeader.PrivateKey == privateKey) return 2;

            try
            {
                // The file is rewritten in place, so a read-only bit is cleared for the rewrite
                // and set again afterwards.
                bool isReadOnlyBitSet = ((fileData.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
                if (isReadOnlyBitSet)
                {
                    File.SetAttributes(fileData.Path, fileData.Attributes ^ FileAttributes.ReadOnly);
                }

                FileFormat.ChangeKeyEx(privateKey, fileData.Path);

                if (isReadOnlyBitSet)
                {
                    File.SetAttributes(fileData.Path, fileData.Attributes);
                }

                success++;

                if (GUICtrl.getInstance().iniCtrl.trace)
                {
                    Logger.getInstance().logMsg("[{0}] success. ({1})", jobName, fileData.Path);
                }

                return 0;
            }
            catch (Exception ex)
            {
                Logger.getInstance().logException(ex);
            }

            return 1;
        }

        /// <summary>
        /// Records completion and the changed count in the working marker file.
        /// </summary>
        public override void doEndAction()
        {
            string endFilePath = Global.getWorkingBatchEndFile(this.endFile);
            BatchIniCtrl.getInstance().iniApi.writePrivateProfileString(this.jobName, "Completed", "1", endFilePath);
            BatchIniCtrl.getInstance().iniApi.writePrivateProfileString(this.jobName, "ChangeKeySuccess", success.ToString(), endFilePath);
        }
    }
}
