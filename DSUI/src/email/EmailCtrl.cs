/*
 * Builds a plain-text mail message from an Email's sender, recipient and encoding settings. It
 * sends the message through System.Net.Mail, using the host, port, SSL switch and optional login
 * held in Smtp. One sendEmail overload adds a file attachment and disposes the message and client
 * afterwards; the other sends body text only.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Mail;
using DSShared.com.lanmeno.dsclient.email;

namespace DSUI.com.lanmeno.dsclient.ui.email
{
    public class EmailCtrl
    {
        public void sendEmail(Email email, Smtp smtp, String subject, String content, String attachFile)
        {
            MailMessage mailMessage = new MailMessage();
            // MailAddressCollection.Add accepts a comma-separated list, so joining To_Receiver
            // adds every recipient in one call; an empty list makes Add throw.
            mailMessage.To.Add(string.Join(",", email.To_Receiver.ToArray()));       //支持多个收件人
            // Encoding.GetEncoding looks up each encoding by name, such as "utf-8", and throws
            // ArgumentException for a name it does not know.
            mailMessage.From = new MailAddress(email.From_Mail, email.From_Name, System.Text.Encoding.GetEncoding(email.From_Encoding));
            mailMessage.Subject = subject;                                                  //邮件标题    
            mailMessage.SubjectEncoding = System.Text.Encoding.GetEncoding(email.Encoding_SubjectEncoding);
            mailMessage.Body = content;                                                //邮件内容    
            mailMessage.IsBodyHtml = false;
            mailMessage.BodyEncoding = System.Text.Encoding.GetEncoding(email.Encoding_BodyEncoding);  //邮件内容编码    
            mailMessage.Priority = MailPriority.Normal;                     //邮件优先级    
            // The attachment keeps the file open until the message is disposed, which this method
            // does once the send finishes or throws.
            Attachment attach = new Attachment(attachFile);
            mailMessage.Attachments.Add(attach);
            try
            {
                // Smtp_Port is stored as text and parsed here, so "587" becomes 587; non-numeric
                // text throws FormatException before any connection, and the finally block still
                // disposes the message.
                SmtpClient smtpClient = new SmtpClient(smtp.Smtp_IP, System.Convert.ToInt32(smtp.Smtp_Port));
                using (smtpClient)
                {
                    // Credentials are set only for a non-empty account; otherwise the client sends
                    // without logging in.
                    if (smtp.Smtp_Account != null && smtp.Smtp_Account.Length > 0)
                        smtpClient.Credentials = new NetworkCredential(smtp.Smtp_Account, smtp.Smtp_Password);
                    smtpClient.EnableSsl = smtp.Smtp_EnableSsl;
                    smtpClient.Send(mailMessage);
                }
            }
            finally
            {
                mailMessage.Dispose();
            }
        }

        /// <summary>
        /// Sets up the message the same way as the attachment overload, but with no attachment.
        /// </summary>
        public void sendEmail(Email email,Smtp smtp, String subject, String content) 
        {
            MailMessage mailMessage = new MailMessage();
            mailMessage.To.Add(string.Join(",", email.To_Receiver.ToArray()));       //支持多个收件人
            mailMessage.From = new MailAddress(email.From_Mail, email.From_Name, System.Text.Encoding.GetEncoding(email.From_Encoding));
            mailMessage.Subject = subject;                                                  //邮件标题    
            mailMessage.SubjectEncoding = System.Text.Encoding.GetEncoding(email.Encoding_SubjectEncoding);
            mailMessage.Body = content;                                                //邮件内容    
            mailMessage.IsBodyHtml = false;
            mailMessage.BodyEncoding = System.Text.Encoding.GetEncoding(email.Encoding_BodyEncoding);  //邮件内容编码    
            mailMessage.Priority = MailPriority.Normal;                     //邮件优先级    

            SmtpClient smtpClient = new SmtpClient(smtp.Smtp_IP, System.Convert.ToInt32(smtp.Smtp_Port));
            if (smtp.Smtp_Account != null && smtp.Smtp_Account.Length > 0)
                smtpClient.Credentials = new NetworkCredential(smtp.Smtp_Account, smtp.Smtp_Password);
            smtpClient.EnableSsl = smtp.Smtp_EnableSsl;
            smtpClient.Send(mailMessage);
        }
    }

    /// <summary>
    /// Connection settings for sendEmail. The field initializers supply defaults that callers can
    /// overwrite one field at a time.
    /// </summary>
    public class Smtp
    {
        public String Smtp_IP = "smtp.gmail.com";
        public String Smtp_Port = "587";
        public Boolean Smtp_EnableSsl = true;
        public String Smtp_Account = "sender@mail.example";
        public String Smtp_Password = "<SMTP_PASSWORD>";
    }
}
