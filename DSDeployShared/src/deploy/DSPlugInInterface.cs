using System;

namespace DSDeployShared.com.lanmeno.dsdeploy.deploy
{
    /// <summary>
    /// A plug-in that the deploy service runs: a name and one entry point answering a
    /// DSPlugInResult.
    /// </summary>
    public interface DSPlugInInterface
    {
        String PlugInName { get; }
        DSPlugInResult runPlugIn(params object[] args);
    }
}
