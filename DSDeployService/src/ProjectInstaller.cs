using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Management;

namespace DSDeployService
{
    /// <summary>
    /// Registers the service to run as LocalSystem and start automatically; after commit it is
    /// switched to interact with the desktop.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components = null;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs after install commits, since the WMI Win32_Service entry only exists once the
        /// service is registered.
        /// </summary>
        private void serviceInstaller1_Committed(object sender, InstallEventArgs e)
        {   // must activate this service interactive operation.
            ConnectionOptions oConn = new ConnectionOptions();
            oConn.Impersonation = ImpersonationLevel.Impersonate;
            ManagementScope oMs = new ManagementScope(@"root\CIMV2", oConn);
            oMs.Connect();
            {   // set Service Interactivity
                // The WMI object is looked up by the installer's ServiceName, so renaming the
                // service here changes which entry gets the flag.
                ManagementObject oService = new ManagementObject("Win32_Service.Name='" + this.serviceInstaller1.ServiceName + "'");
                ManagementBaseObject setDesktopInteract = oService.GetMethodParameters("Change");
                setDesktopInteract["DesktopInteract"] = true;
                // Win32_Service.Change applies only the parameters that are set, so other service
                // settings stay as installed.
                oService.InvokeMethod("Change", setDesktopInteract, null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new ServiceProcessInstaller();
            this.serviceInstaller1 = new ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.DisplayName = "DS Deploy Service";
            this.serviceInstaller1.ServiceName = "DSDeployService";
            this.serviceInstaller1.StartType = ServiceStartMode.Automatic;
            this.serviceInstaller1.Committed += new InstallEventHandler(this.serviceInstaller1_Committed);
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
        }
    }
}
