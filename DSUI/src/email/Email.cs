using DSShared.com.lanmeno.dsclient.util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DSUI.com.lanmeno.dsclient.ui.email
{
    /// <summary>
    /// Sender settings for notification e-mails, kept as public fields with defaults. To_Receiver
    /// starts empty rather than null.
    /// </summary>
    public class Email
    {
        //
        // 摘要:
        //     Gets or sets the encoding used for the subject content for this e-mail message.
        public String Encoding_SubjectEncoding = "UTF-8";
        //
        // 摘要:
        //     Gets or sets the encoding used for the body content for this e-mail message.
        public String Encoding_BodyEncoding = "UTF-8";



        //
        // 摘要:
        //     Gets or sets the from address for this e-mail message.
        //
        // 返回结果:
        //     A string that contains the from address information.
        public String From_Mail = "noreply@mail.example";
        //
        // 摘要:
        //     Gets or sets the name display on email
        //
        // 返回结果:
        //     The name display to receiver side as From
        public String From_Name = "D-Security 服務";

        /// <summary>
        /// Encoding for the From display name, set apart from the subject and body encodings.
        /// </summary>
        public String From_Encoding = "UTF-8";
        //
        // 摘要:
        //     Gets the address collection that contains the recipients of this e-mail message.
        public List<String> To_Receiver = new List<string>();
    }
}
