/*
 * Contract for a process under watermark policy: its ID and executable name, its active file, the
 * SWInfo for its active and background states, and its DPI awareness.
 */
using DSAgent.com.lanmeno.dsclient.agent.watermark2.target;
using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.agent.watermark2
{
    public interface ISWPolicyProcess
    {
        int getProcessID();

        string getProcessNameExe();

        string getActiveFileName();

        SWInfo getActiveSWInfo();

        SWInfo getBackgroundSWInfo();

        NativeMethods.PROCESS_DPI_AWARENESS getProcessAware(); 
    }
}
