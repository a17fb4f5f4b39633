using System.Net.Mail;
using LanleDor.Core;
using LanleDor.Diagnostics;

namespace LanleDor.Net.Mail.Diagnostics
{
    /// <summary>
    /// Mails a problem report through the SMTP server of the program's configuration file
    /// (system.net/mailSettings/smtp).
    /// </summary>
    public class SmtpErrorReportSubmissionProvider : IErrorReportSubmissionProvider
    {
        public void Submit(ProblemReport report)
        {
            using (var client = new SmtpClient())
            using (MailMessage message = report.CreateMessage())
            {
                client.Send(message);
            }
        }
    }
}
