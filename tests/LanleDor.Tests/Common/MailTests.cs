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
            var wholeDay = TimeSpan.FromDays(1);
            var today = new EmailGroup("Site", new[] { new DaySpan(DateTime.Now.DayOfWeek, TimeSpan.Zero, wholeDay) });
            var tomorrow = new EmailGroup("Site", new[] { new DaySpan(DateTime.Now.AddDays(1).DayOfWeek, TimeSpan.Zero, wholeDay) });

            Assert.True(today.IsCurrentTimeOKToSendEmail());
            Assert.False(tomorrow.IsCurrentTimeOKToSendEmail());
            Assert.True(new EmailGroup("Site").IsCurrentTimeOKToSendEmail());
        }

        /// <summary>
        /// FileMailer takes its server from the program's configuration file, so the send runs in
        /// an application domain whose configuration names the local aiosmtpd server.
        /// </summary>
        [Fact]
        public void FileMailerDeliversTheFileAsAnAttachment()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "console-exceptions.log");
            File.WriteAllText(file, "System.TimeoutException at 12:00");
            string config = Path.Combine(folder, "mail.config");
            File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><system.net><mailSettings>" +
                "<smtp from=\"console@site.example\"><network host=\"127.0.0.1\" port=\"" + port + "\"/></smtp>" +
                "</mailSettings></system.net></configuration>");

            var start = new ProcessStartInfo(File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3",
                "-m aiosmtpd -n -l 127.0.0.1:" + port)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            start.EnvironmentVariables["PYTHONUNBUFFERED"] = "1";
            var output = new StringBuilder();
            var ended = new ManualResetEventSlim();
            var domain = AppDomain.CreateDomain("mail", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config
            });
            using (var server = Process.Start(start))
            {
                server.OutputDataReceived += (s, e) =>
                {
                    lock (output) output.AppendLine(e.Data);
                    if (e.Data != null && e.Data.Contains("END MESSAGE")) ended.Set();
                };
                server.BeginOutputReadLine();
                try
                {
                    WaitForListener(port);
                    var sender = (MailSender)domain.CreateInstanceAndUnwrap(typeof(MailSender).Assembly.FullName, typeof(MailSender).FullName);

                    Assert.Null(sender.Send(file));
                    Assert.True(ended.Wait(10000));
                    string mail;
                    lock (output) mail = output.ToString();
                    Assert.Contains("To: " + FileMailer.SupportAddress, mail);
                    Assert.Contains("Subject: Error log", mail);
                    Assert.Contains("console-exceptions.log", mail);
                    Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(file)), mail);
                }
                finally
                {
                    AppDomain.Unload(domain);
                    server.Kill();
                    server.WaitForExit(5000);
                    Directory.Delete(folder, true);
                }
            }
        }

        private static void WaitForListener(int port)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) return;
                }
                catch (SocketException) when (i < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public class MailSender : MarshalByRefObject
        {
            /// <summary>Sends the file and returns the send's error, or null.</summary>
            public string Send(string file)
            {
                var done = new ManualResetEventSlim();
                AsyncCompletedEventArgs result = null;
                var mailer = new FileMailer();
                mailer.SendFileCompleted += (s, e) => { result = e; done.Set(); };
                mailer.SendFile(file, "Error log", "The console's error log.");
                if (!done.Wait(20000)) return "The send did not finish.";
                return result.Error == null ? null : result.Error.ToString();
            }
        }
    }
}
