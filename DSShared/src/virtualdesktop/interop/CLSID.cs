using System;

namespace DSShared.com.lanmeno.dsclient.virtualdesktop.interop
{
    /// <summary>
    /// The shell's class and service IDs of the virtual-desktop objects.
    /// </summary>
    public static class CLSID
    {
        public static readonly Guid ImmersiveShell = new Guid("c2f03a33-21f5-47fa-b4bb-156362a2f239");
        public static readonly Guid VirtualDesktopManagerInternal = new Guid("c5e0cdca-7b6e-41b2-9fc4-d93975cc467b");
        public static readonly Guid VirtualDesktopManager = new Guid("aa509086-5ca9-4c25-8f95-589d3c07b48a");
        public static readonly Guid VirtualDesktopNotificationService = new Guid("a501fdec-4a09-464c-ae4e-1b9c21b84918");
        public static readonly Guid VirtualDesktopPinnedApps = new Guid("b5a399e7-1c87-46b8-88e9-fc5747b171bd");
    }
}
