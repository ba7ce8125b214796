/*
 * Holds one shared instance that carries the settings path and the optional output path between
 * Program's steps. It turns them into a "dump" command for DSAgent, and it resolves where the dump
 * file is expected to be.
 */
using System;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.remote;

namespace DSDumpCmd.com.lanmeno.debug.dump
{
    public class CmdCtrl
    {
        /// <summary>
        /// Created once by the static constructor, so getInstance never returns null.
        /// </summary>
        public static CmdCtrl thisInstance;



        public string dsSettingPath;
        /// <summary>
        /// Null means no output path was given; it is set directly by Program from the command-line
        /// argument.
        /// </summary>
        public String output_filename;


        public static CmdCtrl getInstance()
        {

            return thisInstance;

        }

        static CmdCtrl()
        {

            thisInstance = new CmdCtrl();

        }




        public void autoCheckDSSettingPath()
        {

            dsSettingPath = Global.autoCheckDSSettingPath();

        }

        /**
         * return DSAgentUtil.ts_command() return value (see com.lanmeno.dsclient.remote.DSAgentUtil)
         *  */
        public int sendCmdToDSAgent()
        {


            // For example, an output_filename of C:\tmp\a.dmp sends "dump C:\tmp\a.dmp", with the
            // path appended after one space.
            if (output_filename != null)
            {

                return DSAgentUtil.ts_command(dsSettingPath, "dump " + output_filename);

            }
            else
            {

                return DSAgentUtil.ts_command(dsSettingPath, "dump");
            }

        }


        public String getOutputFilename()
        {

            if (output_filename == null)
            {

                // Builds the default name by formatting Global.DSAgentDumpFile with DateTime.Now,
                // then resolving it through the user log path.
                return GUtilCtrl.getInstance().getUserLogPath(String.Format(Global.DSAgentDumpFile, DateTime.Now));

            }
            else
            {

                return output_filename;

            }

        }

    }
}
