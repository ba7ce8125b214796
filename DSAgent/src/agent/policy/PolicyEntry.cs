using ClientStub_CSharp;

namespace DSAgent.com.lanmeno.dsclient.agent.policy
{
    /// <summary>
    /// The policy a process runs under: the UI mode it was granted in (-1 none, 7 screen
    /// watermark only) and the server's policy entry that matched it.
    /// </summary>
    public class PolicyEntry
    {
        public int mode = -1;
        public SecurityPolicy policy = null;
    }
}
