using System;
using LorviTo.ContextMenu;
using LorviTo.FileOP;
using LorviTo.OverlayIcon;
using LorviTo.Sockets;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace LorviTo
{
    /// <summary>
    /// The extension's start in Explorer, run once when Explorer first uses one of its classes (the
    /// library's module initializer): the file-operation and keyboard hooks, the file watcher and
    /// the icon-notification listener that refresh overlays, and the WebDAV prefixes. Other
    /// processes that load the library (file dialogs, DSAgent, DSUI, DSAux) start nothing. Each
    /// step that fails is logged and the next one runs.
    /// </summary>
    static class Bootstrap
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Start()
        {
            try
            {
                if (!DSRuntime.IsShellProcess())
                    return;
                DebugMgr.Info("[Bootstrap] {0} in {1}", DSRuntime.ProductName, DSRuntime.DSHome);
            }
            catch (Exception e)
            {
                DebugMgr.Error(e);
                return;
            }
            Step("FileHook", delegate { if (!DSRuntime.DisableFileOP) FileHook.InstallHook(); });
            Step("FileOpHooker", delegate { if (!DSRuntime.DisableFileOP) FileOpHooker.InstallHook(); });
            Step("KeyboardHook", KeyboardHook.Install);
            Step("FileChangeListener", delegate { if (!DSRuntime.DisableFileChangeNotify) FileChangeListener.StartListening(); });
            Step("DSSocketServer", delegate { if (!DSRuntime.DisableSocketFileChangeNotify) DSSocketServer.Start(); });
            Step("WebDavAux", WebDavAux.LoadConfig);
        }

        static void Step(string name, Action step)
        {
            try
            {
                step();
            }
            catch (Exception e)
            {
                DebugMgr.Error("[Bootstrap] {0} failed: {1}", name, e.Message);
            }
        }
    }
}
