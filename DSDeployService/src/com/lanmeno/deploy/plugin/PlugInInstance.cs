/*
 * Wraps one plugin AppDomain and the objects used to reach into it. One path is createAppDomain,
 * then loadReference or runPlugin through the PlugInLoader proxy, and finally unloadAppDomain. The
 * other is load, which reads a file's bytes into a fresh domain and builds the plugin with the
 * deploy manager's PlugInCtrl, followed by unload. Both create methods overwrite dom, so each
 * instance should own one domain at a time.
 */
using DSDeployShared.com.lanmeno.dsdeploy.core;
using DSDeployShared.com.lanmeno.dsdeploy.deploy;
using DSDeployShared.com.lanmeno.dsdeploy.util;
using System;
using System.IO;
using System.Reflection;
using System.Security.Policy;

namespace DSDeployService.com.lanmeno.deploy.plugin
{
    public class PlugInInstance
    {
        /// <summary>
        /// Shared by all instances; the post-increment below gives names DSPlugIn_0, DSPlugIn_1 and
        /// so on.
        /// </summary>
        public static int piInstanceCount = 0;
        public AppDomain dom = null;
        public PlugInLoader loader = null;
        public DSPlugInInterface plugin = null;

        public PlugInInstance()
        {
        }

        public void createAppDomain()
        {

            // SetupInformation returns a copy, so changing PrivateBinPath here configures only the
            // new domain, not the current one.
            AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
            setup.PrivateBinPath = ".config\\deploy\\tmp";
            dom = AppDomain.CreateDomain("DSPlugIn_" + piInstanceCount++, null, setup);
            // PlugInLoader derives from MarshalByRefObject, so this returns a proxy and every call
            // through loader runs inside the new domain.
            loader = (PlugInLoader)dom.CreateInstanceAndUnwrap(typeof(PlugInLoader).Assembly.FullName, typeof(PlugInLoader).FullName);
        }

        public void unloadAppDomain()
        {
            // Requires createAppDomain first; unloading also invalidates the loader proxy.
            AppDomain.Unload(dom);
        }

        public void loadReference(String filename)
        {
            loader.loadReference(filename);
        }

        public DSPlugInResult runPlugin(String filename, params Object[] args)
        {

            Logger.getInstance().logMsg("PlugInInstance.runPlugin...");
            return loader.runPlugIn(filename, args);
        }

        public void load(String filename)
        {
            String tmpPath = GUtilCtrl.getInstance().getUserTmpPath("");

            AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
            Logger.getInstance().logMsg("ApplicationBase=" + setup.ApplicationBase);
            setup.PrivateBinPath = ".config\\plugin\\";
            Logger.getInstance().logMsg("PrivateBinPath=" + setup.PrivateBinPath);
            dom = AppDomain.CreateDomain("DSPlugIn_" + piInstanceCount++, null, setup);
            // The whole file is read into memory so the domain loads the assembly from bytes, not
            // from the path.
            using (FileStream stream = new FileStream(filename, FileMode.Open))
            {
                byte[] assemblyData = new byte[stream.Length];
                stream.Read(assemblyData, 0, assemblyData.Length);

                Assembly asm = dom.Load(assemblyData);
                stream.Close();

                // Null when no type in the assembly implements DSPlugInInterface.
                plugin = DeployMgr.getInstance().plugInCtrl.createPlugIn<DSPlugInInterface>(asm);
            }
        }

        public void unload()
        {
            AppDomain.Unload(dom);
        }
    }
}
