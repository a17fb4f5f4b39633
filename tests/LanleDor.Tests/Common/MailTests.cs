/*
 * Tests two parts of the mail code. EmailGroup.IsCurrentTimeOKToSendEmail is checked against day
 * spans for today and for tomorrow, and against a group with no spans. FileMailer is checked end
 * to end: a new application domain gets a configuration file that points SMTP at a LocalSmtpServer
 * on loopback, and MailSender runs FileMailer.SendFile inside that domain. The test then polls the
 * server's output for the finished message, its headers and the file's base-64 body.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LanleDor.Net.Mail;
using Xunit;

namespace LanleDor.Tests.Common
{
    public class MailTests
    {
        [Fact]
        public void EmailIsAllowedOnlyInsideTheGroupsDaySpans()
        {
            // Each span covers a whole weekday from midnight, so the result depends only on
            // today's weekday and not on the hour.
            var wholeDay = TimeSpan.FromDays(1);
            var today = new EmailGroup("Site", new[] { new DaySpan(DateTime.Now.DayOfWeek, TimeSpan.Zero, wholeDay) });
            var tomorrow = new EmailGroup("Site", new[] { new DaySpan(DateTime.Now.AddDays(1).DayOfWeek, TimeSpan.Zero, wholeDay) });

            Assert.True(today.IsCurrentTimeOKToSendEmail());
            Assert.False(tomorrow.IsCurrentTimeOKToSendEmail());
            // A group built from a name alone has no spans and allows sending at any time.
            Assert.True(new EmailGroup("Site").IsCurrentTimeOKToSendEmail());
        }

        /// <summary>
        /// FileMailer takes its server from the program's configuration file, so the send runs in
        /// an application domain whose configuration names the local aiosmtpd server.
        /// </summary>
        [Fact]
        public void FileMailerDeliversTheFileAsAnAttachment()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "console-exceptions.log");
            File.WriteAllText(file, "System.TimeoutException at 12:00");
            using (var server = new LocalSmtpServer())
            {
                string config = Path.Combine(folder, "mail.config");
                // The configuration sets the sender address and points the SMTP network host and
                // port at the local server's loopback port.
                File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><system.net><mailSettings>" +
                    "<smtp from=\"console@site.example\"><network host=\"127.0.0.1\" port=\"" + server.Port + "\"/></smtp>" +
                    "</mailSettings></system.net></configuration>");
                var domain = AppDomain.CreateDomain("mail", null, new AppDomainSetup
                {
                    ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config
                });
                try
                {
                    // MailSender derives from MarshalByRefObject, so a proxy comes back and Send
                    // runs inside the new domain, where the new configuration file applies.
                    var sender = (MailSender)domain.CreateInstanceAndUnwrap(typeof(MailSender).Assembly.FullName, typeof(MailSender).FullName);

                    // Null means SendFileCompleted reported no error; any other value is the error
                    // text, shown in the failure.
                    Assert.Null(sender.Send(file));
                    var clock = Stopwatch.StartNew();
                    // The server can print the message after the send has completed, so its output
                    // is polled every 100 ms for up to 10 seconds.
                    while (!server.Output.Contains("END MESSAGE") && clock.Elapsed.TotalSeconds < 10)
                        Thread.Sleep(100);
                    string mail = server.Output;
                    Assert.Contains("END MESSAGE", mail);
                    Assert.Contains("To: " + FileMailer.SupportAddress, mail);
                    Assert.Contains("Subject: Error log", mail);
                    Assert.Contains("console-exceptions.log", mail);
                    // The attachment must appear base-64 encoded; the file is 32 bytes, so its
                    // encoding is one 44-character run with no line break in it.
                    Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(file)), mail);
                }
                finally
                {
                    // The domain is unloaded before the folder, which holds its configuration
                    // file, is deleted.
                    AppDomain.Unload(domain);
                    Directory.Delete(folder, true);
                }
            }
        }

        public class MailSender : MarshalByRefObject
        {
            /// <summary>Sends the file and returns the send's error, or null.</summary>
            public string Send(string file)
            {
                // SendFile reports through the SendFileCompleted event, so the handler stores the
                // event arguments and sets this event for the wait below.
                var done = new ManualResetEventSlim();
                AsyncCompletedEventArgs result = null;
                var mailer = new FileMailer();
                mailer.SendFileCompleted += (s, e) => { result = e; done.Set(); };
                mailer.SendFile(file, "Error log", "The console's error log.");
                // After 20 seconds without completion a message is returned instead of null, so
                // the caller's Assert.Null fails with that text.
                if (!done.Wait(20000)) return "The send did not finish.";
                return result.Error == null ? null : result.Error.ToString();
            }
        }
    }
}
