/*
 * A plug-in contract: a plug-in exposes a name and runs with any number of arguments, returning a
 * DSPlugInResult.
 */
using System;

namespace DSShared.com.lanmeno.dsclient.deploy
{
    public interface DSPlugInInterface
    {
        String PlugInName { get; }
        DSPlugInResult runPlugIn(params object[] args);
    }
}
