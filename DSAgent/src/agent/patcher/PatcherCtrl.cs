/*
 * Starts the DSPatcher.exe process through the session file manager chosen by the agent's current
 * UI mode, passing --auto or --pdb, and never lets an exception reach the caller.
 */
using System;
using DSShared.com.lanmeno.dsclient.sessionfile;
using DSAgent.com.lanmeno.dsclient.agent.mode;

namespace DSAgent.com.lanmeno.dsclient.agent.patcher
{
    //Agent用パッチャー(パッチャープロセス起動)
    public class PatcherCtrl
    {
        public void autoPatch()
        {
            try
            {
                //プロセス起動
                SessionFileMgr.getInstance(AgentMgr.getInstance().uiMode.getUIMode()).startProcess("DSPatcher.exe", "--auto");
            }
            catch (Exception e)
            {
                // Failures are only logged to the debug console, so callers cannot tell whether
                // the patcher started.
                DSAgent.com.lanmeno.dsclient.debug.DebugConsole.writeException(e);
            }
        }

        /// <summary>
        /// Same launch as autoPatch, differing only in the --pdb argument.
        /// </summary>
        public void pdbPatch()
        {
            try
            {
                //プロセス起動
                SessionFileMgr.getInstance(AgentMgr.getInstance().uiMode.getUIMode()).startProcess("DSPatcher.exe", "--pdb");
            }
            catch (Exception e)
            {
                DSAgent.com.lanmeno.dsclient.debug.DebugConsole.writeException(e);
            }
        }
    }
}
