/*
 * Serves as the owner object for the form library's encryption controller, which the constructor
 * builds with this instance. It answers the controller's callbacks for keys, file types, vault
 * filtering, logging and connection state from the client's singletons. Encryption actions go
 * straight to the library, and initBeforeShowForm reloads the vault list that isFilterData and
 * isInVault test against. Unlike the decrypt side, these login methods read no user setting.
 */
using DSLib.com.lanmeno.dslib.form;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.form.encrypt;
using DSLib.com.lanmeno.dslib.form.encrypt.data;
using DSShared.com.lanmeno.dsclient.vault;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.property;
using System.Collections.Generic;

namespace DSUI.com.lanmeno.dsclient.ui.mode
{
    public class EncryptCtrl : BaseCtrl, IEncryptFormOwner
    {
        public delegate void EncryptDo_SelectFiles(string[] selectFiles);

        private DSLib.com.lanmeno.dslib.form.encrypt.data.EncryptCtrl encryptCtrl;

        /// <summary>
        /// Bound in the constructor to encryptDo_SelectFiles, which hands a file selection to
        /// online_encryptDo.
        /// </summary>
        public EncryptDo_SelectFiles myEncryptDo_SelectFiles;

        public EncryptCtrl()
        {
            encryptCtrl = new DSLib.com.lanmeno.dslib.form.encrypt.data.EncryptCtrl(GUICtrl.getInstance().dsFormLib, this);
            myEncryptDo_SelectFiles = encryptDo_SelectFiles;
        }

        public void encryptDo_SelectFiles(string[] selectFiles)
        {
            online_encryptDo(selectFiles);
        }

        public void debug(string msg, params object[] args)
        {
            string msg1 = string.Format(msg, args);
            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().debugMsg(msg1);
        }

        public bool isDebug()
        {
            return DSSettingCtrl.getInstance().isDebug();
        }

        public string getPrivateKey()
        {
            return NetCtrl.getInstance().sessionData.privateKey;
        }

        public int getEncryptedFileType(string filename)
        {
            return GUICtrl.getInstance().getDSCoreBroker().getEncryptedFileType(filename);
        }

        public string getFileSubIconByEncryptedFileType(string fullname)
        {
            return GUICtrl.getInstance().getDSCoreBroker().getFileSubIconByEncryptedFileType(fullname);
        }

        /// <summary>
        /// Empty until initBeforeShowForm loads the vaults; both the encrypt filter and isInVault
        /// use this list.
        /// </summary>
        private List<Vault> vaultList = new List<Vault>();
        public bool isFilterData(IData data)
        {
            return GUICtrl.getInstance().modeCtrl.filterCtrl.isFilterData_Encrypt(vaultList, data);
        }

        /// <summary>
        /// Both log methods return early when isGodMode is set. Otherwise a failure passes status 2
        /// with no destination, and a success passes status 1 with the destination name.
        /// </summary>
        public void logClientEncryptFiles_Fail(string filename)
        {
            if (GUICtrl.getInstance().isGodMode)
                return;
            GUICtrl.getInstance().modeCtrl.logMgr.log_ClientEncryptFiles(false, 2, filename, null);
        }

        public void logClientEncryptFiles_Success(string filename, string dstFilename)
        {
            if (GUICtrl.getInstance().isGodMode)
                return;
            GUICtrl.getInstance().modeCtrl.logMgr.log_ClientEncryptFiles(false, 1, filename, dstFilename);
        }

        public void triggerSyncLogToServer()
        {
            if (GUICtrl.getInstance().isGodMode)
                return;
            GUICtrl.getInstance().modeCtrl.logMgr.triggerSyncLogToServer();
        }

        public bool isNetworkAlive()
        {
            if (NetCtrl.getInstance().connectState != NetCtrl.State_Connected)
                return false;
            return true;
        }

        public void initBeforeShowForm()
        {
            vaultList = VaultHelper.queryVaultList();
        }

        public bool isInVault(string path)
        {
            return VaultHelper.isInVault(this.vaultList, path);
        }

        /// <summary>
        /// Static, so it needs no instance. Hides the encrypt entry until online_setLoginSuccessUI
        /// shows it.
        /// </summary>
        public static void initUI()
        {
            GUICtrl.getInstance().mainForm.encryptDoMI.Visible = false;
        }

        /// <summary>
        /// Shows and enables the encrypt entry for every logged-in user; no permission or
        /// configuration value is checked here.
        /// </summary>
        public void online_setLoginSuccessUI()
        {
            Form1 form = GUICtrl.getInstance().mainForm;
            form.toolStripSeparator2.Visible = true;

            form.encryptDoMI.Visible = true;
            form.encryptDoMI.Enabled = true;
        }

        /// <summary>
        /// Has no login data to read and returns at once.
        /// </summary>
        public void online_initLoginInfo()
        {
            return;
        }

        public void online_setLogoutSuccessUI()
        {
            encryptCtrl.setLogoutSuccessUI();
        }

        /// <summary>
        /// The remaining methods only forward to the library controller and return its results.
        /// </summary>
        public bool online_encryptDo_hasWorkingForm()
        {
            return encryptCtrl.online_encryptDo_hasWorkingForm();
        }

        public bool online_encryptDo_hasJob()
        {
            return encryptCtrl.online_encryptDo_hasJob();
        }

        public void online_encryptDo()
        {
            encryptCtrl.online_encryptDo();
        }

        public void online_encryptDo(string[] selectFiles)
        {
            encryptCtrl.online_encryptDo(selectFiles);
        }

        public void online_encryptDo_encrypt_Void()
        {
            encryptCtrl.online_encryptDo_encrypt_Void();
        }

        public bool online_encryptDo_encrypt()
        {
            return encryptCtrl.online_encryptDo_encrypt();
        }

    }
}
