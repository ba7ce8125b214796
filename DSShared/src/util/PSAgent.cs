namespace DSShared.com.lanmeno.dsclient.util
{
    /// <summary>
    /// The client types that the management server knows a client by (the session type a client
    /// joins as): the agent types of Global.AGENTTYPE_*, and 0 for the exchange-only client, which
    /// runs no agent.
    /// </summary>
    public class PSAgent
    {
        public const int AUTO_JOIN_CURRENT_CLIENT = 0;
        public const int AUTO_JOIN_FULL_CLIENT = Global.AGENTTYPE_WRITE;
        public const int AUTO_JOIN_READ_ONLY_CLIENT = Global.AGENTTYPE_READ;
        public const int AUTO_JOIN_ADVANCE_CLIENT = Global.AGENTTYPE_READWRITE;
        public const int AUTO_JOIN_LOG_ONLY_CLIENT = Global.AGENTTYPE_LOGONLY;
        public const int AUTO_JOIN_VAULT_CLIENT = Global.AGENTTYPE_VAULT;
        public const int AUTO_JOIN_PROTECT_CLIENT = Global.AGENTTYPE_PROTECT_ONLY;
    }
}
