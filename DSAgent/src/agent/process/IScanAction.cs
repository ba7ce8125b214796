/*
 * Per-round scan hooks: prepare once, pick which process files to scan, then scan each one,
 * returning an int.
 */
using System;

namespace DSAgent.com.lanmeno.dsclient.agent.process {
    public interface IScanAction {
        void preparedThisRound();
        Boolean thisRoundWantToScan(DSShared.com.lanmeno.dsclient.sessionfile.ProcessFile proc);
        int scanProcess(DSShared.com.lanmeno.dsclient.sessionfile.ProcessFile proc);
    }
}
