/*
 * Sends one alert notification email for an AlertCtrl on a background thread. SMTP settings and
 * the recipient are fetched from the server first; if that fails, the settings are absent, or
 * email notification is disabled there, nothing is sent. Subject and body come from the controller
 * through a Velocity engine, and every failure is only logged.
 */
using System;
using System.Threading;
using DSUI.com.lanmeno.dsclient.ui.email;
using DSShared.com.lanmeno.dsclient.util;
using NVelocity.App;
using ClientStub_CSharp.com.lanmeno.clientstub.server;

using Global = DSShared.com.lanmeno.dsclient.util.Global;
using Logger = DSShared.com.lanmeno.dsclient.util.Logger;


namespace DSUI.com.lanmeno.dsclient.ui.alert
{
    public class SendAlertNotifyEmailThread
    {
        private AlertCtrl alertCtrl;

        public SendAlertNotifyEmailThread(AlertCtrl ctrl)
        {
            alertCtrl = ctrl;
        }

        public void startSend()
        {
            // Runs sendEmail on a thread created by GUICtrl, so the caller returns at once and
            // never sees the outcome.
            GUICtrl.getInstance().newThread(new ThreadStart(sendEmail)).Start();
        }

        /// <summary>
        /// Builds the Smtp from the server's SMTP settings and, as a side effect, adds the server's
        /// admin address to the email's recipients; returns null, after logging, on any exception
        /// or when sending is disabled.
        /// </summary>
        public Smtp getSmtpFromDLP(ref Email email)
        {
            Smtp smtp = null;
            try
            {
                GetDSServerSmtpSettingAPI GetDSServerSmtpSettingAPI = new GetDSServerSmtpSettingAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath);
                GetDSServerSmtpSettingAPI.doPost();

                if (GetDSServerSmtpSettingAPI.smtpSetting == null)
                {
                    Logger.getInstance().logMsg("[錯誤] 無法從 DLP 取得 SMTP 資訊, 無法傳送 Alert-Notify Email.");
                    return null;
                }

                if (!GetDSServerSmtpSettingAPI.smtpSetting.isEmailSend)
                {
                    Logger.getInstance().logMsg("[錯誤] DLP 設定不透過 Email 通知, 因此不傳送 Alert-Notify Email.");
                    return null;
                }

                smtp = new Smtp();
                smtp.Smtp_IP = GetDSServerSmtpSettingAPI.smtpSetting.emailSMTPServer;
                smtp.Smtp_Port = "" + GetDSServerSmtpSettingAPI.smtpSetting.emailSMTPServerPort;
                // SSL is turned on for either "SSL" or "TLS"; any other value leaves it off.
                smtp.Smtp_EnableSsl = GetDSServerSmtpSettingAPI.smtpSetting.emailSMTPEncryptConn == "SSL" || GetDSServerSmtpSettingAPI.smtpSetting.emailSMTPEncryptConn == "TLS";
                // Credentials are set only when the server requires authentication; otherwise both
                // stay null.
                if (GetDSServerSmtpSettingAPI.smtpSetting.isEmailAuth)
                {
                    smtp.Smtp_Account = GetDSServerSmtpSettingAPI.smtpSetting.emailAuthAccount;
                    smtp.Smtp_Password = GetDSServerSmtpSettingAPI.smtpSetting.emailAuthPassword;
                }
                else
                {
                    smtp.Smtp_Account = null;
                    smtp.Smtp_Password = null;
                }

                email.To_Receiver.Add(GetDSServerSmtpSettingAPI.smtpSetting.emailAdmin);

                return smtp;
            }
            catch (Exception e)
            {
                Logger.getInstance().logMsg("[錯誤] 無法從 DLP 取得 SMTP 資訊時, 發生錯誤, 無法傳送 Alert-Notify Email.");
                Logger.getInstance().logException(e);
                return null;
            }
        }

        public void sendEmail()
        {
            Email email = new Email();
            // Must run before sending because it also supplies the recipient; a null result means
            // the email is skipped.
            Smtp smtp = getSmtpFromDLP(ref email);
            if (smtp == null)
            {
                return;
            }

            try
            {
                VelocityEngine vltEngine = new VelocityEngine();

                // Templates load from the template folder under the working config directory; the
                // property must be set before Init for it to apply.
                vltEngine.SetProperty("file.resource.loader.path", Global.getWorkingConfigDirFile("template"));
                vltEngine.Init();

                string subject = alertCtrl.generateSubject(vltEngine);
                string content = alertCtrl.generateContent(vltEngine);

                EmailCtrl emailCtrl = new EmailCtrl();

                emailCtrl.sendEmail(email, smtp, subject, content);

                // Logs only the first address in the recipient list.
                Logger.getInstance().logMsg("[完成] 已發送 Alert-Notify Email to " + email.To_Receiver[0]);
            }
            catch (Exception e)
            {
                Logger.getInstance().logMsg("[錯誤] 傳送 Alert-Notify Email 時, 發生錯誤.");
                Logger.getInstance().logException(e);
            }
        }
    }
}
