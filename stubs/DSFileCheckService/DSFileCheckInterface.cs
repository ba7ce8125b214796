// Stand-in for the remoting contract of the DS File Check Service (DSFileCheckService), a server
// program that is not part of this project: the interface the agent's SharePointCtrl calls at
// tcp://<ConfigList DSFileCheckServiceIP>:<DSFileCheckServicePort>/DSFileCheckInterface, with the
// members it calls. No server is stood in; the agent calls it only in SharePoint mode.
using System;

namespace DSFileCheckService.com.lanmeno.share
{
    public interface DSFileCheckInterface
    {
        bool isAlive();

        /// <summary>The protected file's header, null when the file is not a protected one.</summary>
        byte[] getFileHeader(String filename);
    }
}
