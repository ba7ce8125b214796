namespace DSAgent.com.lanmeno.dsclient.agent.mode
{
    /// <summary>
    /// Values the agent's debug switches (AgentDebugConfig) are compared with.
    /// </summary>
    public class AgentDefine
    {
        public const int Debug_Off = 0;
        public const int Debug_On = 1;
    }
}
