/*
 * Connects the main UI to the DSLib authorize controller. The constructor creates the library
 * controller and passes itself as IAuthorizeFormOwner, so the library calls back here for session
 * values (private key, first role), network state, debug output, log entries, file-type lookups
 * and vault filtering. All online_* authorize calls are forwarded unchanged to that library
 * controller. The login and logout UI methods show or hide the authorize menu item based on the
 * session flag. Call initBeforeShowForm before showing the form so that isFilterData and isInVault
 * see a fresh vault list; until then the list is empty.
 */
using DSLib.com.lanmeno.dslib.form.authorize.data;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.util;
using System.Collections.Generic;
using System.Windows.Forms;
using DSLib.com.lanmeno.dslib.form.authorize;
using DSUI.com.lanmeno.dsclient.ui.net;
using ClientStub_CSharp.com.lanmeno.clientstub.client;
using DSShared.com.lanmeno.dsclient.util;
using DSShared.com.lanmeno.dsclient.vault;
namespace DSUI.com.lanmeno.dsclient.ui.mode
{
    public class AuthorizeCtrl : BaseCtrl, IAuthorizeFormOwner
    {
        /// <summary>
        /// Signature for handing a set of selected file paths to authorization; the constructor
        /// binds an instance to authorizeDo_SelectFiles.
        /// </summary>
        public delegate void AuthorizeDo_SelectFiles(string[] selectFiles);

        public AuthorizeCtrl()
        {
            // Passing this as the owner is what lets the library reach the callback methods below.
            this.authorizeCtrl = new DSLib.com.lanmeno.dslib.form.authorize.data.AuthorizeCtrl(GUICtrl.getInstance().dsFormLib, this);
            this.myAuthorizeDo_SelectFiles = new AuthorizeDo_SelectFiles(this.authorizeDo_SelectFiles);
        }

        public AuthorizeCtrl.AuthorizeDo_SelectFiles myAuthorizeDo_SelectFiles;
        public DSLib.com.lanmeno.dslib.form.authorize.data.AuthorizeCtrl authorizeCtrl;
        /// <summary>
        /// Starts empty and is replaced only by initBeforeShowForm; the filter and vault checks
        /// read this cached copy.
        /// </summary>
        List<Vault> vaultList = new List<Vault>();

        // Deletegate Authorize
        public void authorizeDo_SelectFiles(string[] selectFiles)
        {
            //authorize
            online_authorizeDo(selectFiles);
        }

        public void debug(string msg, params object[] args)
        {
            // string.Format throws FormatException if msg has more placeholders than args, and
            // literal braces in msg must be doubled.
            string debugMsg = string.Format(msg, args);
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().debugMsg(debugMsg);
        }

        public bool isDebug()
        {
            return property.DSSettingCtrl.getInstance().isDebug();
        }

        public string getPrivateKey()
        {
            return NetCtrl.getInstance().sessionData.privateKey;
        }

        public int getUserFirstRole()
        {
            // With no role tokens loaded yet (null or empty list) the caller gets -1; otherwise
            // the first token in server order is used.
            if (NetCtrl.getInstance().sessionData.roleTokenList == null || NetCtrl.getInstance().sessionData.roleTokenList.Length == 0)
            {
                return -1;
            }
            return NetCtrl.getInstance().sessionData.roleTokenList[0];
        }

        public bool isNetworkAlive()
        {
            if (NetCtrl.getInstance().connectState == NetCtrl.State_Connected)
            {
                return true;
            }
            return false;
        }

        public int logClientSetFileRoleToken(int type, string filename, int[] role, int[] acl, int[] old_role, int[] old_acl, string dstFilename)
        {
            // Returns -1 before the mode controller exists, so nothing is logged that early.
            if (GUICtrl.getInstance().modeCtrl == null)
            {
                return -1;
            }
            // In god mode the change is not logged but still reported as success to the caller.
            if (GUICtrl.getInstance().isGodMode)
            {
                return (int)ClientStub_CSharp.ErrorCode.SUCCESS;
            }
            // The leading false and the arguments are passed through as given; the entry is
            // written by the mode controller's log manager.
            GUICtrl.getInstance().modeCtrl.logMgr.log_ClientSetFileRoleToken(false, type, filename, role, acl, old_role, old_acl, dstFilename);
            return (int)ClientStub_CSharp.ErrorCode.SUCCESS;
        }

        public void triggerSyncLogToServer()
        {
            // God mode never pushes logs to the server.
            if (GUICtrl.getInstance().isGodMode)
            {
                return;
            }
            GUICtrl.getInstance().modeCtrl.logMgr.triggerSyncLogToServer();
        }

        public int getEncryptedFileType(string filename)
        {
            return GUICtrl.getInstance().getDSCoreBroker().getEncryptedFileType(filename);
        }

        public string getFileSubIconByEncryptedFileType(string fullname)
        {
            return GUICtrl.getInstance().getDSCoreBroker().getFileSubIconByEncryptedFileType(fullname);
        }

        public bool checkFileToken(string filename)
        {
            return GUICtrl.getInstance().getMINOZAInterface().checkFileToken(filename, null);
        }

        public int[] getFileRoleList(string filename)
        {
            return GUICtrl.getInstance().getMINOZAInterface().getFileRoleList(filename);
        }

        public bool isFilterData(IData data)
        {
            // Filters against the cached vaultList, so results depend on the last
            // initBeforeShowForm call.
            return GUICtrl.getInstance().modeCtrl.filterCtrl.isFilterData_Authorize(vaultList, data);
        }

        public void initBeforeShowForm()
        {
            vaultList = VaultHelper.queryVaultList();
        }

        public bool isInVault(string path)
        {
            return VaultHelper.isInVault(vaultList, path);
        }

        /// <summary>
        /// Static start-up step: the menu item stays hidden until a login with authorize rights
        /// shows it.
        /// </summary>
        public static void initUI()
        {
            GUICtrl.getInstance().mainForm.authroizeDoMI.Visible = false;
        }

        public void online_setLoginSuccessUI()
        {
            Form1 mf = GUICtrl.getInstance().mainForm;
            // The session flag comes from whichever login source SessionData used; when it is off
            // only the menu item is hidden and the separator keeps its state.
            if (NetCtrl.getInstance().sessionData.enableAuthorizeFile)
            {
                mf.toolStripSeparator2.Visible = true;
                mf.authroizeDoMI.Visible = true;
                mf.authroizeDoMI.Enabled = true;
            }
            else
            {
                mf.authroizeDoMI.Visible = false;
                mf.authroizeDoMI.Enabled = false;
            }
        }

        public void online_initLoginInfo()
        {

        }

        public void online_setLogoutSuccessUI()
        {
            authorizeCtrl.setLogoutSuccessUI();
        }

        public bool online_authorizeDo_hasJob()
        {
            return authorizeCtrl.online_authorizeDo_hasJob();
        }

        public void online_authorizeDo()
        {
            authorizeCtrl.online_authorizeDo();
        }

        /// <summary>
        /// Overload reached through the select-files delegate; the paths go straight to the library
        /// controller.
        /// </summary>
        public void online_authorizeDo(string[] selectFiles)
        {
            authorizeCtrl.online_authorizeDo(selectFiles);
        }

        public void online_authorizeDo_authorize_Void()
        {
            authorizeCtrl.online_authorizeDo_authorize_Void();
        }

        public bool online_authorizeDo_authorize()
        {
            return authorizeCtrl.online_authorizeDo_authorize();
        }
    }
}
