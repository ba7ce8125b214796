/*
 * Callbacks given a process's name and id when it starts or ends.
 */
using System;

namespace DSAgent.com.lanmeno.dsclient.agent.process {
    public interface IProcessAction {
        void processStart(String processName, int pid);
        void processEnd(String processName, int pid);
    }
}
