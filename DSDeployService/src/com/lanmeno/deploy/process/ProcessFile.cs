/*
 * Represents one process as a marker file named processName_sid_pid in the session directory,
 * built either by parsing an existing file name or from a live Process. state selects what
 * handleState does: delete the file, leave it, or create it. The parsing constructor leaves state
 * at State_FileExist, so a file read from disk that no running process claims is deleted. Both
 * file operations swallow their errors.
 */
using DSShared.com.lanmeno.dsclient.util;
using System;
using System.Diagnostics;
using System.IO;

namespace DSDeployService.com.lanmeno.deploy.process
{
    public class ProcessFile
    {
        public const int State_FileExist = 0;
        public const int State_ProcessExist = 1;
        public const int State_NewProcess = 2;

        public String filename;
        public int state;
        public String processName;
        public int pid;
        public int sid;

        /// <summary>
        /// Parses from the right, so underscores inside the process name are kept:
        /// "my_app.exe_2_1234" gives pid 1234, sid 2 and processName "my_app.exe".
        /// </summary>
        public ProcessFile(String str)
        {
            // Defaults mark the entry as unparsed; callers test sid against -1 to skip such files.
            sid = -1;
            pid = -1;
            filename = "";
            processName = "";
            state = State_FileExist;

            if (str == null || str.Length == 0)
            {
                return;
            }
            filename = str;
            try
            {
                int index = filename.LastIndexOf('_', filename.Length - 1);
                if (index == -1)
                {
                    // No underscore at all leaves pid and sid at -1 while filename keeps the raw
                    // name.
                    return;
                }
                pid = Convert.ToInt32(filename.Substring(index + 1, filename.Length - (index + 1)));
                // Steps back over the underscore just found so the next search finds the one
                // before it.
                index--;
                int index2 = filename.LastIndexOf('_', index);
                if (index2 == -1)
                {
                    // With only one underscore pid is set but sid stays -1, so callers still skip
                    // it.
                    return;
                }
                sid = Convert.ToInt32(filename.Substring(index2 + 1, index + 1 - (index2 + 1)));
                processName = filename.Substring(0, index2);
            }
            catch (Exception e)
            {
                // A non-numeric segment makes Convert throw, and all parsed fields go back to
                // their unparsed values.
                processName = "";
                sid = -1;
                pid = -1;
            }
        }

        /// <summary>
        /// state is not assigned here and keeps its default of 0, State_FileExist, until the caller
        /// changes it.
        /// </summary>
        public ProcessFile(Process p)
        {
            // Uses the same name form as the parsing constructor so that a file written for this
            // process parses back into the same fields.
            this.processName = GUtilCtrl.getInstance().getProcessNameExe(p.ProcessName);
            this.sid = p.SessionId;
            this.pid = p.Id;
            this.filename = this.processName + "_" + this.sid + "_" + this.pid;
        }

        public void handleState()
        {
            switch (state)
            {
                case State_FileExist: killFile(); break;
                case State_ProcessExist: break;
                case State_NewProcess: createFile(); break;
            }
        }

        public void killFile()
        {
            String processFile = ProcessMgr.getInstance().getSessionPath(filename);
            try
            {
                File.Delete(processFile);
            }
            catch (Exception e)
            {
            }
        }

        public void createFile()
        {
            String processFile = ProcessMgr.getInstance().getSessionPath(filename);
            try
            {
                // File.Create returns an open stream; closing it at once releases the handle,
                // leaving an empty marker file.
                File.Create(processFile).Close();
            }
            catch (Exception e)
            {
            }
        }
    }
}
