using System.ComponentModel;
using System.ServiceProcess;
using DSDeployService.com.lanmeno.deploy;
using DSDeployShared.com.lanmeno.dsdeploy.util;
using System.IO;
using System.Diagnostics;
using DSDeployService.com.lanmeno.deploy.script;

namespace DSDeployService
{
    public class Service1 : ServiceBase
    {
        private const int ServiceCmd_AdminRegImport = 200;
        private const int ServiceCmd_DoLogonScript = 201;
        private const int ServiceCmd_DoLogoutScript = 202;

        private IContainer components = null;

        public Service1()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            DeployMgr.getInstance().startMgr();
            DeployMgr.getInstance().ServiceState = DeployMgr.ServiceState_ServiceStarted;
        }

        protected override void OnStop()
        {
            DeployMgr.getInstance().stopMgr();
        }

        /// <summary>
        /// commandNumber은 128부터 255까지만 지원한다.
        /// </summary>
        /// <param name="command"></param>
        protected override void OnCustomCommand(int command)
        {
            switch (command)
            {
                case ServiceCmd_AdminRegImport:
                    // The import runs only if the admin settings file exists; when it is missing
                    // the command is silently ignored.
                    string compAdminPath = GUtilCtrl.getInstance().getConfigPath(Global.DSFixReg_AdminTmp);
                    string dsaeAdminPath = GUtilCtrl.getInstance().getBelroVioPath(Global.DSRegExe);
                    if (File.Exists(compAdminPath))
                    {
                        Logger.getInstance().logMsg("[DSDeployService] (OnCustomCommand) - do Global.ServiceCmd_Register. (" + compAdminPath + ")");
                        ProcessStartInfo info = new ProcessStartInfo()
                        {
                            FileName = dsaeAdminPath,
                            Arguments = "import \"" + compAdminPath + "\"",
                            WindowStyle = ProcessWindowStyle.Hidden,
                            CreateNoWindow = true,
                        };
                        // The import process is started and not awaited, so this handler returns
                        // before the import has finished.
                        Process proc = Process.Start(info);
                    }
                    break;
                case ServiceCmd_DoLogonScript:
                    string logonScriptFile = Global.getWorkingConfigDirFile(Global.DSLogonScript_Admin);
                    // The script file is only checked for existence here; ScriptMgr picks the file
                    // to run itself.
                    if (File.Exists(logonScriptFile))
                    {
                        Logger.getInstance().logMsg("[DSDeployService] (OnCustomCommand) - do Global.ServiceCmd_DoLogonScript. (" + logonScriptFile + ")");
                        ScriptMgr scMgr = new ScriptMgr();
                        scMgr.doLogonScript();
                    }
                    break;
                case ServiceCmd_DoLogoutScript:
                    string logoutScriptFile = Global.getWorkingConfigDirFile(Global.DSLogoutScript_Admin);
                    if (File.Exists(logoutScriptFile))
                    {
                        Logger.getInstance().logMsg("[DSDeployService] (OnCustomCommand) - do Global.ServiceCmd_DoLogoutScript. (" + logoutScriptFile + ")");
                        ScriptMgr scMgr = new ScriptMgr();
                        scMgr.doLogoutScript();
                    }
                    break;
                default:
                    break;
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
            components = new Container();
            this.ServiceName = "DSDeployService";
        }
    }
}
