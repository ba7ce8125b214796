using System.Diagnostics;

namespace DSAgent.com.lanmeno.dsclient.agent.vault
{
    /// <summary>
    /// A running vault explorer (an Explorer that announced itself to the agent).
    /// </summary>
    public class VaultExplorer
    {
        public Process proc;
    }
}
