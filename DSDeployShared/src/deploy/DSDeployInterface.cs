using System;

namespace DSDeployShared.com.lanmeno.dsdeploy.deploy
{
    /// <summary>
    /// The deploy service's remote contract, published at tcp://host:DeployPort/DSDeployInterface:
    /// DSShared's DSDeployInterface, plus the file transfer described by a DSDeployFile, the agent's
    /// private key hand-over, and the plug-in runs answering this library's DSPlugInResult.
    /// </summary>
    public interface DSDeployInterface : DSShared.com.lanmeno.dsclient.deploy.DSDeployInterface
    {
        /// <summary>
        /// DSShared's isAlive, declared here too: Type.GetMethod on this interface (DSDeployUtil's
        /// alive check) does not search the interfaces it inherits.
        /// </summary>
        new Boolean isAlive();

        /// <summary>
        /// -1: refused (client_message says why), 1: the target already holds this file, 0: send
        /// the buffers to client_tmpFilename.
        /// </summary>
        int receiveFile_Start(ref DSDeployFile dsFile);
        int receiveFile_End(ref DSDeployFile dsFile);

        new DSPlugInResult runDSPlugin(String filename, params object[] args);
        new DSPlugInResult runDSPlugin(String[] refname, String filename, params object[] args);

        void setAgentPrivateKey(String privateKey);
    }
}
