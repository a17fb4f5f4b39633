using System.ComponentModel;
using System.Net.Mail;

namespace LanleDor.Net.Mail
{
    /// <summary>
    /// Sends a file (an error log or an archive) to support as an attachment. The SMTP server and
    /// the sender address are those of the program's configuration file
    /// (system.net/mailSettings/smtp), which the parameterless SmtpClient reads.
    /// </summary>
    public class FileMailer
    {
        public const string SupportAddress = "support@weather-vendor.example";

        private SmtpClient client;

        public event AsyncCompletedEventHandler SendFileCompleted;

        public bool IsBusy
        {
            get { return this.client != null; }
        }

        /// <summary>
        /// Starts the send and returns; SendFileCompleted reports the result.
        /// </summary>
        public void SendFile(string path, string subject, string body)
        {
            var message = new MailMessage();
            message.To.Add(SupportAddress);
            message.Subject = subject;
            message.Body = body;
            message.Attachments.Add(new Attachment(path));
            this.client = new SmtpClient();
            this.client.SendCompleted += (sender, e) =>
            {
                message.Dispose();
                ((SmtpClient)sender).Dispose();
                this.client = null;
                var handler = this.SendFileCompleted;
                if (handler != null)
                {
                    handler(this, e);
                }
            };
            this.client.SendAsync(message, null);
        }

        public void CancelSendFile()
        {
            var sending = this.client;
            if (sending != null)
            {
                sending.SendAsyncCancel();
            }
        }
    }
}
