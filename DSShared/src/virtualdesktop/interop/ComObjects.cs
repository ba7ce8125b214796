/*
 * Acquires and holds the Windows shell COM objects for virtual desktops as static properties.
 * Initialize fills them all and empties the desktop cache, while ReInitializeInternal refreshes
 * only the internal manager. The manager is created directly from its CLSID, and the other
 * services are requested from a new ImmersiveShell instance through QueryService.
 */
namespace DSShared.com.lanmeno.dsclient.virtualdesktop.interop
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public static class ComObjects
    {
        internal static IVirtualDesktopManager VirtualDesktopManager { get; private set; }
        internal static VirtualDesktopManagerInternal VirtualDesktopManagerInternal { get; private set; }
        internal static IVirtualDesktopNotificationService VirtualDesktopNotificationService { get; private set; }
        internal static IVirtualDesktopPinnedApps VirtualDesktopPinnedApps { get; private set; }
        internal static IApplicationViewCollection ApplicationViewCollection { get; private set; }

        /// <summary>
        /// Cache keyed by desktop Guid; Initialize clears it so no entries from an earlier
        /// initialization survive.
        /// </summary>
        private static readonly Dictionary<Guid, IVirtualDesktop> _virtualDesktops = new Dictionary<Guid, IVirtualDesktop>();

        internal static void Initialize()
        {
            VirtualDesktopManager = GetVirtualDesktopManager();
            // The name here resolves to the type, so this calls its static GetInstance rather than
            // reading the property.
            VirtualDesktopManagerInternal = VirtualDesktopManagerInternal.GetInstance();
            VirtualDesktopNotificationService = GetVirtualDesktopNotificationService();
            VirtualDesktopPinnedApps = GetVirtualDesktopPinnedApps();
            ApplicationViewCollection = GetApplicationViewCollection();
            _virtualDesktops.Clear();
        }

        /// <summary>
        /// Leaves the other properties and the cache untouched.
        /// </summary>
        public static void ReInitializeInternal()
        {
            VirtualDesktopManagerInternal = VirtualDesktopManagerInternal.GetInstance();
        }

        internal static void Terminate()
        {
        }

        public static IVirtualDesktopManager GetVirtualDesktopManager()
        {
            // Type.GetTypeFromCLSID plus Activator.CreateInstance creates the COM object; the cast
            // performs the interface query and throws InvalidCastException if the interface is
            // unsupported.
            return (IVirtualDesktopManager)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID.VirtualDesktopManager));
        }

        public static IVirtualDesktopNotificationService GetVirtualDesktopNotificationService()
        {
            // Each getter creates a fresh ImmersiveShell instance rather than sharing one.
            var shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID.ImmersiveShell));
            object serviceObj;
            Guid serviceGuid = CLSID.VirtualDesktopNotificationService;
            Guid interfaceGuid = typeof(IVirtualDesktopNotificationService).GUID;
            shell.QueryService(ref serviceGuid, ref interfaceGuid, out serviceObj);
            // If QueryService leaves serviceObj null, the cast yields null and null is returned.
            return (IVirtualDesktopNotificationService)serviceObj;
        }

        public static IVirtualDesktopPinnedApps GetVirtualDesktopPinnedApps()
        {
            var shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID.ImmersiveShell));
            object serviceObj;
            Guid serviceGuid = CLSID.VirtualDesktopPinnedApps;
            Guid interfaceGuid = typeof(IVirtualDesktopPinnedApps).GUID;
            shell.QueryService(ref serviceGuid, ref interfaceGuid, out serviceObj);
            return (IVirtualDesktopPinnedApps)serviceObj;
        }

        public static IApplicationViewCollection GetApplicationViewCollection()
        {
            var shell = (IServiceProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID.ImmersiveShell));
            object serviceObj;
            // This service is looked up by the interface GUID itself, unlike the others, which use
            // separate service CLSIDs.
            Guid serviceGuid = typeof(IApplicationViewCollection).GUID;
            Guid interfaceGuid = typeof(IApplicationViewCollection).GUID;
            shell.QueryService(ref serviceGuid, ref interfaceGuid, out serviceObj);
            return (IApplicationViewCollection)serviceObj;
        }
    }
}
