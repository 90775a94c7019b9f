using System;
using System.IO;
using System.Net.Mail;
using System.Web.Hosting;
using framework_library;

namespace framework_business
{
    /// <summary>
    /// Sends the site's e-mails. There is no mail server here: each mail is written as an .eml file
    /// into the pickup folder ~/App_Data/mail (SmtpClient with SpecifiedPickupDirectory), where a
    /// mail server's pickup service, or a person, can take it.
    /// </summary>
    public static class communication
    {
        /// <summary>
        /// The folder the mails are written to: the site's App_Data/mail.
        /// </summary>
        public static string PickupFolder
        {
            get
            {
                string root = HostingEnvironment.IsHosted ? HostingEnvironment.MapPath("~/") : AppDomain.CurrentDomain.BaseDirectory;
                return Path.Combine(root, "App_Data", "mail");
            }
        }

        /// <summary>
        /// Sends the e-mail (subject and HTML body) from fromAddress to toAddress, with bccAddress when set;
        /// several addresses may be separated by ',' or ';'. attachmentPath, when given, is the
        /// physical path of a file to attach. Returns whether the mail was handed over; a failure
        /// is recorded with exception.HandleException.
        /// </summary>
        public static bool SendAnEmail(oEmail email, string attachmentPath = "")
        {
            try
            {
                utils.validateFolder(PickupFolder);
                using (MailMessage message = new MailMessage())
                using (SmtpClient client = new SmtpClient())
                {
                    message.From = new MailAddress(email.fromAddress);
                    message.To.Add(Addresses(email.toAddress));
                    if (!string.IsNullOrWhiteSpace(email.bccAddress)) message.Bcc.Add(Addresses(email.bccAddress));
                    message.Subject = email.Subject ?? string.Empty;
                    message.Body = email.Body ?? string.Empty;
                    message.IsBodyHtml = true;
                    if (!string.IsNullOrEmpty(attachmentPath)) message.Attachments.Add(new Attachment(attachmentPath));
                    client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    client.PickupDirectoryLocation = PickupFolder;
                    client.Send(message);
                }
                return true;
            }
            catch (Exception ex)
            {
                exception.HandleException("communication:", "SendAnEmail", ex, null);
                return false;
            }
        }

        private static string Addresses(string addresses)
        {
            return (addresses ?? string.Empty).Replace(';', ',');
        }
    }
}
