using System;
using System.Configuration;
using System.Diagnostics;
using System.Net.Mail;

namespace Calvino.EnterpriseLibrary
{
    /// <summary>
    /// Mail through the SMTP server of the application's config (system.net/mailSettings).
    /// </summary>
    public static class Email
    {
        /// <summary>
        /// Mails an error to the address of the appSetting "ErrorEmailTo". A failure to send is traced, never thrown:
        /// callers report errors from their catch blocks.
        /// </summary>
        public static void SendErrorEmail(Exception ex, string sourceApplication, string method, string message)
        {
            SendError(sourceApplication + " - Error in " + method, message + Environment.NewLine + Environment.NewLine + ex, false);
        }

        /// <summary>
        /// Mails a task's errors, as HTML, to the address of the appSetting "ErrorEmailTo"; never throws.
        /// </summary>
        public static void SendErrorEmail(string processorName, string taskName, string htmlBody)
        {
            SendError(processorName + " - Errors in " + taskName, htmlBody, true);
        }

        /// <summary>
        /// Mails the message; the addresses are separated by ';'. emailId names the queued Email row it sends, if any.
        /// A from that is no address (a processor's name) leaves the sender of the application's config.
        /// </summary>
        public static void SendEmail(string to, string cc, string from, string subject, string body, bool isBodyHtml = true, int? emailId = null)
        {
            using (var mail = new MailMessage())
            using (var smtp = new SmtpClient())
            {
                if (from.Contains("@"))
                    mail.From = new MailAddress(from);
                foreach (string address in to.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    mail.To.Add(address.Trim());
                foreach (string address in (cc ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    mail.CC.Add(address.Trim());
                mail.Subject = subject;
                mail.Body = body;
                mail.IsBodyHtml = isBodyHtml;
                if (emailId.HasValue)
                    mail.Headers.Add("X-Email-Id", emailId.ToString());
                smtp.Send(mail);
            }
        }

        private static void SendError(string subject, string body, bool isHtml)
        {
            try
            {
                using (var mail = new MailMessage())
                using (var smtp = new SmtpClient())
                {
                    mail.To.Add(ConfigurationManager.AppSettings["ErrorEmailTo"]);
                    mail.Subject = subject;
                    mail.Body = body;
                    mail.IsBodyHtml = isHtml;
                    smtp.Send(mail);
                }
            }
            catch (Exception sendError)
            {
                Trace.TraceError("Error email not sent: " + sendError.Message + ". " + subject + ": " + body);
            }
        }
    }
}
