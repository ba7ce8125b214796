/*
 * Command handler contract for reading and replacing the PolicyProcess it works against.
 */
using DSAgent.com.lanmeno.dsclient.agent.policy;

namespace DSAgent.com.lanmeno.dsclient.socket.command
{
    public interface IHandler
    {
        PolicyProcess getPolicyProcess();

        void setPolicyProcess(PolicyProcess pp);

    }
}
