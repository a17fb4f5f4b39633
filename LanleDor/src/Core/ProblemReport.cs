/*
 * Builds an unsent e-mail problem report from an optional exception, contact text and screenshot.
 * Callers set Contact and Screenshot before calling CreateMessage, which fills a plain-text body
 * with product, OS and exception details and attaches the screenshot as a JPEG when one is set.
 */
namespace LanleDor.Core
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Net.Mail;
    using System.Text;
    using System.Windows.Forms;

    public sealed class ProblemReport
    {
        public ProblemReport()
        { }

        public ProblemReport(Exception ex)
        {
            Exception = ex;
        }

        public Exception Exception
        {
            get;
            // Settable only through the constructor, so it stays null when the parameterless
            // constructor is used.
            private set;
        }

        public string Contact { get; set; }
        public Image Screenshot { get; set; }

        public MailMessage CreateMessage()
        {
            var mailMessage = new MailMessage("noreply@reports.example", "errors@reports.example");
            mailMessage.Sender = new MailAddress("noreply@reports.example");
            mailMessage.Subject = string.Format("Problem Report for {0}", Application.ProductName);
            mailMessage.Body = CreateMessageBody();

            if (Screenshot != null)
            {
                // Each call encodes a fresh stream, so repeated calls produce independent
                // attachments.
                mailMessage.Attachments.Add(new Attachment(ConvertScreenshotToStream(), "screenshot.jpg", "image/jpeg"));
            }

            return mailMessage;
        }

        private Stream ConvertScreenshotToStream()
        {
            var stream = new MemoryStream();
            Screenshot.Save(stream, ImageFormat.Jpeg);
            // Rewinding is required because Save leaves the position at the end, and the
            // attachment would otherwise read no bytes.
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        private string CreateMessageBody()
        {
            var builder = new StringBuilder();
            builder.AppendLine("[System Info]");
            builder.AppendLine(string.Format("Product:     {0} {1}", Application.ProductName, Application.ProductVersion));
            builder.AppendLine(string.Format("OS Version:  {0}", Environment.OSVersion.VersionString));
            builder.AppendLine();
            builder.AppendLine("[Summary]");
            // A missing exception still emits the Summary header, followed by an empty line.
            builder.AppendLine(Exception != null ? Exception.ToString() : string.Empty);

            // The Contact section is left out entirely for null or empty text.
            if (!string.IsNullOrEmpty(Contact))
            {
                builder.AppendLine();
                builder.AppendLine("[Contact]");
                builder.AppendLine(Contact);
            }

            return builder.ToString();
        }
    }
}
