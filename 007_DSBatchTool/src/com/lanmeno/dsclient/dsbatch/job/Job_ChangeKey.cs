using System;
using System.IO;
using DSShared.com.lanmeno.dsclient.@file;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.util;
using MINOZA;
using MINOZA.Headers;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch.job
{
    /// <summary>
    /// Batch job that moves protected files to the private key given on the command line, in
    /// place, keeping their header. Files already under that key and control payload files are
    /// skipped.
    /// </summary>
    public class Job_ChangeKey : Job_Base
    {
        public int success;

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
    }
}
