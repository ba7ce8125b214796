/*
 * Connects the out-of-vault encrypt and decrypt features to the main window and the login session.
 * Two OutOfVaultCtrl instances, one per direction, get this object as their owner and call back
 * into it for the private key, encrypted file types, vault membership, logging and network state.
 * The vault list is cached by initBeforeShowForm and read by isInVault and isFilterData, so it
 * must be refreshed before a form is shown or every file is judged outside the vaults. Most
 * online_ methods just forward to the encrypt or decrypt controller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSLib.com.lanmeno.dslib.form.vault.outofvault;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSUI.com.lanmeno.dsclient.ui.property;
using DSLib.com.lanmeno.dslib.form.vault.outofvault.data;
using DSLib.com.lanmeno.dslib.form.vault.data;
using DSLib.com.lanmeno.dslib.form.vault.ostooltip;
using DSShared.com.lanmeno.dsclient.vault;


using DSShared.com.lanmeno.dsclient.crypt;
using DSShared.com.lanmeno.dsclient.util;

using DSDeployShared.com.lanmeno.dsclient;
namespace DSUI.com.lanmeno.dsclient.ui.mode {
    public class VaultCtrl : BaseCtrl, IOutOfVaultFormOwner {
        /// <summary>
        /// Created with direction 1; every encrypt call below goes to it.
        /// </summary>
        private OutOfVaultCtrl outofVaultCtrl_Encrypt;
        /// <summary>
        /// Created with direction 0; every decrypt call below goes to it.
        /// </summary>
        private OutOfVaultCtrl outofVaultCtrl_Decrypt;

        /// <summary>
        /// Callback signature for handing selected file paths to a job; the two fields below point
        /// at the encrypt and decrypt entry points.
        /// </summary>
        public delegate void OutofVault_SelectFiles(string[] selectFiles);

        /// <summary>
        /// Starts empty and is replaced only by initBeforeShowForm.
        /// </summary>
        private List<Vault> vaultList = new List<Vault>();

        public OutofVault_SelectFiles myOutofVaultEncrypt_SelectFiles;
        public OutofVault_SelectFiles myOutofVaultDecrypt_SelectFiles;

        public VaultCtrl() {
            this.outofVaultCtrl_Encrypt = new OutOfVaultCtrl(GUICtrl.getInstance().dsFormLib, this, 1);
            this.outofVaultCtrl_Decrypt = new OutOfVaultCtrl(GUICtrl.getInstance().dsFormLib, this, 0);

            myOutofVaultEncrypt_SelectFiles = this.outofVaultEncrypt_SelectFiles;
            myOutofVaultDecrypt_SelectFiles = this.outofVaultDecrypt_SelectFiles;
        }

        public void outofVaultEncrypt_SelectFiles(String[] selectFiles) {
            this.online_outofVaultEncrypt(selectFiles);
        }
        public void outofVaultDecrypt_SelectFiles(String[] selectFiles) {
            this.online_outofVaultDecrypt(selectFiles);
        }

        /// <summary>
        /// Formats with String.Format, so braces in msg must be valid placeholders or the call
        /// throws, then passes the text to the agent's debug output.
        /// </summary>
        public void debug(String msg, params Object[] args) {
            String finalMsg = String.Format(msg, args);

            GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().debugMsg(finalMsg);
        }
        public bool isDebug() {
            return DSSettingCtrl.getInstance().isDebug();
        }
        public String getPrivateKey() {
            return NetCtrl.getInstance().sessionData.privateKey;
        }
        public int getEncryptedFileType(String filename) {
            return GUICtrl.getInstance().getDSCoreBroker().getEncryptedFileType(filename);
        }
        public String getFileSubIconByEncryptedFileType(String fullname) {
            return GUICtrl.getInstance().getDSCoreBroker().getFileSubIconByEncryptedFileType(fullname);
        }
        /// <summary>
        /// Always returns false. Files outside every cached vault get state -1 and filter 1 instead
        /// of being dropped. The argument must be an OutOfVaultFile, or the as cast yields null and
        /// the fileInfo access throws.
        /// </summary>
        public bool isFilterData(IData data) {
            OutOfVaultFile myData = data as OutOfVaultFile;
            if (isInVault(((IData)myData).fileInfo.FullName)) {
                return false;
            } else {
                myData.state = -1;
                myData.filter = 1;
                return false;
            }
        }

        /// <summary>
        /// The four log methods differ only in the code passed: 0 encrypt success, 1 encrypt fail,
        /// 2 decrypt success, 3 decrypt fail. All of them do nothing in god mode.
        /// </summary>
        public void logOutofVault_Encrypt_Fail(String vaultFile, String outFile) {
            if (GUICtrl.getInstance().isGodMode)
                return;
            GUICtrl.getInstance().modeCtrl.logMgr.log_ClientOutOfVault(false, 1, vaultFile, outFile);
        }
        public void logOutofVault_Encrypt_Success(String vaultFile, String outFile) {
            if (GUICtrl.getInstance().isGodMode)
                return;
            GUICtrl.getInstance().modeCtrl.logMgr.log_ClientOutOfVault(false, 0, vaultFile, outFile);
        }
        public void logOutofVault_Decrypt_Fail(String vaultFile, String outFile) {
            if (GUICtrl.getInstance().isGodMode)
                return;
            GUICtrl.getInstance().modeCtrl.logMgr.log_ClientOutOfVault(false, 3, vaultFile, outFile);
        }
        public void logOutofVault_Decrypt_Success(String vaultFile, String outFile) {
            if (GUICtrl.getInstance().isGodMode)
                return;
            GUICtrl.getInstance().modeCtrl.logMgr.log_ClientOutOfVault(false, 2, vaultFile, outFile);
        }
        /// <summary>
        /// Log sync to the server is also skipped in god mode.
        /// </summary>
        public void triggerSyncLogToServer() {
            if (GUICtrl.getInstance().isGodMode)
                return;
            GUICtrl.getInstance().modeCtrl.logMgr.triggerSyncLogToServer();
        }
        /// <summary>
        /// Only State_Connected counts as alive; any other connect state returns false.
        /// </summary>
        public bool isNetworkAlive() {
            if (NetCtrl.getInstance().connectState != NetCtrl.State_Connected)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Replaces the cached vault list with a fresh query; isInVault sees only what was fetched
        /// here.
        /// </summary>
        public void initBeforeShowForm() {
            vaultList = VaultHelper.queryVaultList();
        }
        public bool isInVault(String path) {
            return VaultHelper.isInVault(vaultList, path);
        }
        /// <summary>
        /// Hides all three vault menu items at startup.
        /// </summary>
        public static void initUI() {
            Form1 mainForm = GUICtrl.getInstance().mainForm;

            mainForm.vaultMI.Visible = false;
            mainForm.outofVaultMI.Visible = false;
            mainForm.outofVaultDecryptMI.Visible = false;
        }

        /// <summary>
        /// Hides all three items first, then shows the vault menu when either permission is set,
        /// plus the item for each permitted direction. For example, CanOutofEncrypt true and
        /// CanOutofDecrypt false shows vaultMI and outofVaultMI and leaves outofVaultDecryptMI
        /// hidden. The separator is only ever shown here, never hidden.
        /// </summary>
        public void online_setLoginSuccessUI() {
            Form1 mainForm = GUICtrl.getInstance().mainForm;

            mainForm.vaultMI.Visible = false;
            mainForm.outofVaultMI.Visible = false;
            mainForm.outofVaultDecryptMI.Visible = false;

            if (NetCtrl.getInstance().sessionData.userSetting.CanOutofDecrypt
                || NetCtrl.getInstance().sessionData.userSetting.CanOutofEncrypt) {
                mainForm.toolStripSeparator2.Visible = true;

                mainForm.vaultMI.Visible = true; mainForm.vaultMI.Enabled = true;

                if (NetCtrl.getInstance().sessionData.userSetting.CanOutofEncrypt) {
                    mainForm.outofVaultMI.Visible = true; mainForm.outofVaultMI.Enabled = true;
                }
                if (NetCtrl.getInstance().sessionData.userSetting.CanOutofDecrypt) {
                    mainForm.outofVaultDecryptMI.Visible = true; mainForm.outofVaultDecryptMI.Enabled = true;
                }
            }
        }
        public void online_initLoginInfo() {
        }
        /// <summary>
        /// Passes logout to both controllers; the menu items themselves are not hidden here.
        /// </summary>
        public void online_setLogoutSuccessUI() {
            outofVaultCtrl_Encrypt.setLogoutSuccessUI();
            outofVaultCtrl_Decrypt.setLogoutSuccessUI();
        }

        public bool online_outofVaultEncrypt_hasWorkingForm() {
            return outofVaultCtrl_Encrypt.online_encryptDo_hasWorkingForm();
        }
        public bool online_outofVaultEncrypt_hasJob() {
            return outofVaultCtrl_Encrypt.online_outofVaultDo_hasJob();
        }
        /// <summary>
        /// With no arguments the controller starts its own job; the overload below starts it with
        /// the given paths.
        /// </summary>
        public void online_outofVaultEncrypt() {
            outofVaultCtrl_Encrypt.online_outofVaultDo();
        }

        public void online_outofVaultEncrypt(String[] selectFiles) {
            outofVaultCtrl_Encrypt.online_outofVaultDo(selectFiles);
        }

        /// <summary>
        /// Runs the same step as online_outofVaultEncrypt_Outof but discards the bool result.
        /// </summary>
        public void online_outofVaultEncrypt_Outof_Void() {
            outofVaultCtrl_Encrypt.online_outofVaultDo_outof_Void();
        }
        public bool online_outofVaultEncrypt_Outof() {
            return outofVaultCtrl_Encrypt.online_outofVaultDo_outof();
        }
        
        /// <summary>
        /// The decrypt methods below mirror the encrypt ones, forwarding to the decrypt controller.
        /// </summary>
        public bool online_outofVaultDecrypt_hasWorkingForm() {
            return outofVaultCtrl_Decrypt.online_encryptDo_hasWorkingForm();
        }
        public bool online_outofVaultDecrypt_hasJob() {
            return outofVaultCtrl_Decrypt.online_outofVaultDo_hasJob();
        }
        public void online_outofVaultDecrypt() {
            outofVaultCtrl_Decrypt.online_outofVaultDo();
        }

        public void online_outofVaultDecrypt(String[] selectFiles) {
            outofVaultCtrl_Decrypt.online_outofVaultDo(selectFiles);
        }

        public void online_outofVaultDecrypt_Outof_Void() {
            outofVaultCtrl_Decrypt.online_outofVaultDo_outof_Void();
        }

        public bool online_outofVaultDecrypt_Outof() {
            return outofVaultCtrl_Decrypt.online_outofVaultDo_outof();
        }
    }
}
