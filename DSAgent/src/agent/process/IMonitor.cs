/*
 * Per-round preparation plus start, scan and end callbacks for each cached process file.
 */
namespace DSAgent.com.lanmeno.dsclient.agent.process {
    public interface IMonitor {
        void preparedThisRound();
        void processStart(CacheProcessFile cpf);
        void processScan(CacheProcessFile cpf);
        void processEnd(CacheProcessFile cpf);
    }
}
