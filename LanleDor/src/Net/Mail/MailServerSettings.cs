using System.Net;

namespace LanleDor.Net.Mail
{
    /// <summary>
    /// The SMTP server that alert e-mails are sent through.
    /// </summary>
    public class MailServerSettings
    {
        public string Host { get; set; }

        public int Port { get; set; }

        public bool EnableSsl { get; set; }

        public ICredentialsByHost Credentials { get; set; }
    }
}
