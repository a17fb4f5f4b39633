/*
 * Results are read from the files the service writes, from the output of a LocalSmtpServer, or
 * from packets that a ChannelDuplexer receives on the console port. The constructor picks the two
 * ports and saves settings with e-mail and XML-to-FTP turned off. Each test adds its own database
 * rows and, where needed, calls UseMail before Start, because the service takes its data when it
 * starts. Dispose stops the console clients first, then the service if Start ran, then the
 * temporary data.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using LanleDor.BeltaBex.Core.IO;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.BeltaBex.Service;
using LanleDor.BeltaBex.Service.IO;
using LanleDor.BeltaBex.Service.Net;
using LanleDor.Core.Data;
using LanleDor.IO;
using LanleDor.Net;
using LanleDor.Tests.BeltaBexCore;
using Xunit;

namespace LanleDor.Tests.Service
{
    /// <summary>
    /// Each test starts the service through its own OnStart on settings and a database in a
    /// temporary folder, with one enabled sensor (AB1234) that has an XML folder, sends it data
    /// strings by UDP as the stand-in sensor does, and stops it through OnStop.
    /// </summary>
    public class BeltaBexServiceTests : TempProgramData, IDisposable
    {
        /// <summary>
        /// All four strings carry the ID AB1234; tests call Replace on that ID to address another
        /// sensor.
        /// </summary>
        private const string Warning = ";201F431137710A012304240031AB123400";
        private const string AllClear = ";201F4311377100012301240031AB123400";
        private const string TestPassed = ";201F431137710A01230B240031AB123400";
        private const string TestFailed = ";201F431137710A01230C240031AB123400";

        private readonly string xmlFolder;
        /// <summary>
        /// udpPort is found by binding a loopback UdpClient to port 0 and then closing it, so the
        /// service can bind that port; consolePort comes from LocalSmtpServer.FreeTcpPort.
        /// </summary>
        private readonly int udpPort;
        private readonly int consolePort = LocalSmtpServer.FreeTcpPort();
        private readonly TestService service = new TestService();
        /// <summary>
        /// Every console connection is kept so Dispose can stop it; tests address them by index, in
        /// the order Connect made them.
        /// </summary>
        private readonly List<ChannelDuplexer> clients = new List<ChannelDuplexer>();
        /// <summary>
        /// Set only after OnStart has run, so Dispose calls OnStop only for a started service.
        /// </summary>
        private bool isStarted;

        public BeltaBexServiceTests()
        {
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                udpPort = ((IPEndPoint)probe.Client.LocalEndPoint).Port;

            xmlFolder = Path.Combine(Folder, "xml");
            // The sensor must be in the database before the service starts; the console test shows
            // that a sensor inserted later is ignored until RELOAD DATA.
            new SensorRepository().InsertSensor(new Sensor { UniqueID = "AB1234", DisplayName = "North Field", IsEnabled = true, XmlFolderPath = xmlFolder, UseLiveDataFolderForStormLogging = true });
            // The changed Default is saved before any test runs; UseMail later changes the same
            // settings and saves again.
            var settings = BeltaBexConfiguration.Default;
            settings.DataReceiveMethod = DataReceptionMethod.UdpPacket;
            settings.UdpAddress = "127.0.0.1:" + udpPort;
            settings.ClientConnectionsAddress = "127.0.0.1:" + consolePort;
            settings.IsUsingEmailNotification = false;
            settings.IsUsingXmlToFtp = false;
            settings.Save();
        }

        [Fact]
        public void UnderTheDefaultLicenceNoXmlIsWrittenButAStaleFileIsMarkedOld()
        {
            // The default key is expired and grants no XML output; the marker still runs, woken
            // each second, and marks the file left from before old.
            string file = XmlOutputFile.CreateFilePath(xmlFolder, "AB1234");
            Directory.CreateDirectory(xmlFolder);
            string stale = SensorReadoutFactory.Create(Warning + ".").ToXml(Encoding.Unicode);
            // The Regex swaps whatever local time ToXml wrote for one a minute earlier.
            new UnicodeFileSystem().Write(Regex.Replace(stale, "<localtime>[^<]*</localtime>", "<localtime>" + DateTime.Now.AddMinutes(-1) + "</localtime>"), file);
            Start();
            Send(AllClear);

            WaitUntil(() => Read(file).Contains("<isdataold>True</isdataold>"));
            Assert.Contains("<lightningalert>Warning</lightningalert>", Read(file));
        }

        [Fact]
        public void AnEnabledXmlWorkerWritesTheReadingToItsSensorsFile()
        {
            string file = XmlOutputFile.CreateFilePath(xmlFolder, "AB1234");
            // The worker is built and started through a manager directly rather than through the
            // service, with an OutdatedXmlFileMarker over the same file system.
            var worker = new XmlOutputWorker(new OutdatedXmlFileMarker(new UnicodeFileSystem()));
            worker.Files.Add(new XmlOutputFile("AB1234", file));
            var output = new WorkerOutputManager<SensorReadout>();
            output.Tasks.Add(worker);
            output.StartAll();
            output.Output(SensorReadoutFactory.Create(Warning + "."));

            WaitUntil(() => Read(file).Contains("<isdataold>False</isdataold>"));
            output.StopAll();
            Assert.Contains("<lightningalert>Warning</lightningalert>", Read(file));
        }

        [Fact]
        public void TheXmlUploaderSendsAListedSensorsReadingToTheFtpServerAndSkipsOthers()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Folder, "ftp")).FullName;
            // LocalSmtpServer is given arguments that run pyftpdlib on a free port, with folder as
            // its writable root and the credentials that the uploader is given.
            using (var server = new LocalSmtpServer("-m pyftpdlib -i 127.0.0.1 -p {0} -w -d \"" + folder + "\" -u beltabex -P secret"))
            {
                var output = new WorkerOutputManager<SensorReadout>();
                // Only AB1234 is in the uploader's list, so the CD5678 reading, output first, must
                // not produce a file.
                output.Tasks.Add(new XmlUploader("ftp://127.0.0.1", server.Port, new NetworkCredential("beltabex", "secret"), new[] { "AB1234" }));
                output.StartAll();
                output.Output(SensorReadoutFactory.Create(Warning.Replace("AB1234", "CD5678") + "."));
                output.Output(SensorReadoutFactory.Create(Warning + "."));

                string file = Path.Combine(folder, "AB1234.xml");
                // AB1234's reading was output after CD5678's, so once its file appears the other
                // reading has already been handled and the check for its absence is meaningful.
                WaitUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("<lightningalert>Warning</lightningalert>"));
                output.StopAll();
                Assert.False(File.Exists(Path.Combine(folder, "CD5678.xml")));
            }
        }

        [Fact]
        public void WarningThenAllClearSendTheSensorsWarningAndAllClearEmails()
        {
            using (var server = new LocalSmtpServer())
            {
                UseMail(server);
                // The message names Near and Clear are referenced by the warning options below as
                // the on-alert and off-alert messages.
                new EmailMessageRepository().InsertMessage(new EmailMessage { MessageName = "Near", MessageBody = "Lightning near the field." });
                new EmailMessageRepository().InsertMessage(new EmailMessage { MessageName = "Clear", MessageBody = "The storm has passed." });
                new WarningSensorEmailOptionsRepository().InsertOptions(new SensorEmailOptionsWithMessages
                {
                    SensorUniqueID = "AB1234", IsEnabled = true, EmailAddressGroupName = "Crew", OnAlertEmailMessageName = "Near", OffAlertEmailMessageName = "Clear"
                });
                Start();
                Send(Warning);
                // The first mail must arrive before the next string is sent, so the two mails come
                // in order; "END MESSAGE" marks each finished message in the server output.
                WaitUntil(() => server.Output.Contains("END MESSAGE"));
                Send(AllClear);
                WaitUntil(() => Regex.Matches(server.Output, "END MESSAGE").Count == 2);

                // Carriage returns are removed so that the pattern's \n steps match line by line;
                // the warning mail with its body must come before the all-clear mail with its
                // body.
                Assert.Matches("Subject: North Field at WARNING at .*(\\n.*)*Lightning near the field.(\\n.*)*Subject: North Field at ALL CLEAR at .*(\\n.*)*The storm has passed.", server.Output.Replace("\r", ""));
                Assert.Contains("To: crew@site.example", server.Output);
            }
        }

        [Fact]
        public void TheEnabledOfTwoPrimarySensorsTakesTheStringsAndSendsTestPassedTestFailedAndDataOldEmails()
        {
            // AB1234, the replaced primary sensor, is disabled; its successor takes every string.
            new SensorRepository().UpdateSensor(new Sensor { UniqueID = "AB1234", DisplayName = "North Field", IsPrimary = true });
            new SensorRepository().InsertSensor(new Sensor { UniqueID = "CD5678", DisplayName = "South Field", IsEnabled = true, IsPrimary = true });
            using (var server = new LocalSmtpServer())
            {
                UseMail(server);
                // The same options object is inserted for the test-passed, test-failed and
                // data-old mails, each for CD5678 and the Crew group.
                var options = new SensorEmailOptions { SensorUniqueID = "CD5678", IsEnabled = true, EmailAddressGroupName = "Crew" };
                new TestPassSensorEmailOptionsRepository().InsertOptions(options);
                new TestFailSensorEmailOptionsRepository().InsertOptions(options);
                new DataOldSensorEmailOptionsRepository().InsertOptions(options);
                Start();
                Send(TestPassed);
                WaitUntil(() => server.Output.Contains("END MESSAGE"));
                // TestFailed is sent only after the first mail has arrived, so the mails stay in
                // order; the third mail, DATA OLD, needs the longer 40-second wait.
                Send(TestFailed);

                // The last reading expires 25 s after it came.
                WaitUntil(() => Regex.Matches(server.Output, "END MESSAGE").Count == 3, 40);
                Assert.Matches("Subject: South Field at TEST PASSED at .*(\\n.*)*Subject: South Field at TEST FAILED at .*(\\n.*)*Subject: South Field at DATA OLD at ", server.Output.Replace("\r", ""));
            }
        }

        [Fact]
        public void WarningThenAllClearLogOneStormLine()
        {
            Start();
            // Both strings go out in one Send, 300 ms apart.
            Send(Warning, AllClear);

            DateTime now = DateTime.Now;
            // The log path is built under the sensor's XML folder as storms, then the four-digit
            // year, then the ID with the two-digit month.
            string log = Path.Combine(xmlFolder, "storms", now.Year.ToString("0000"), "AB1234-" + now.Month.ToString("00") + ".txt");
            // The closing "]" shows that the storm line has been written in full.
            WaitUntil(() => File.Exists(log) && File.ReadAllText(log).Contains("]"));
            // The whole file must be one line, with RAB "-" and FCC 291; the CWB and ACB values
            // only need to be present.
            Assert.Matches(@"^\[CWB [^,-]+, RAB -, ACB [^,-]+, FCC 291\]$", File.ReadAllText(log).Trim());
        }

        [Fact]
        public void ConsoleWithTheCredentialGetsAccessReadingsReloadAndTestRunsOthersNothing()
        {
            Start();
            var refused = new BlockingCollection<Packet>();
            // A wrong credential gets an ACCESS packet whose first entry is "False", and that
            // connection receives nothing more, as the final check on refused shows.
            Assert.Equal("False", Connect(refused, "wrong")[0]);
            var packets = new BlockingCollection<Packet>();
            string[] access = Connect(packets, "<SERVICE_CHANNEL_CREDENTIAL>");
            Assert.Equal("True", access[0]);
            // The third ACCESS entry must parse as a positive number.
            Assert.True(int.Parse(access[2]) > 0);

            // CD5678 is not in the data the service read, so its string is dropped until RELOAD DATA.
            new SensorRepository().InsertSensor(new Sensor { UniqueID = "CD5678", DisplayName = "South Field", IsEnabled = true });
            string other = Warning.Replace("AB1234", "CD5678");
            // other is sent first, so if the first READING packet is AB1234's, CD5678's string was
            // dropped.
            Send(other, Warning);
            Assert.Equal("AB1234", Reading(Next(packets, "READING")).UnitReadout.UniqueID);
            // clients[1] is the accepted connection; clients[0] is the refused one.
            clients[1].Transmitter.Resume(new Packet { Header = "MESSAGE", Description = "RELOAD DATA" });
            // The EMERGENCY STATE answer is awaited before the next string is sent, which gives
            // the RELOAD DATA sent before it on the same connection time to be handled.
            clients[1].Transmitter.Resume(new Packet { Header = "REQUEST", Description = "EMERGENCY STATE" });
            Next(packets, "EMERGENCY STATE");
            Send(other);
            Assert.Equal("CD5678", Reading(Next(packets, "READING")).UnitReadout.UniqueID);

            clients[1].Transmitter.Resume(new Packet { Header = "REQUEST", Description = "RUN TEST", Contents = new[] { "Standard Self-Test", "AB1234" } });
            // The RUN TEST reply echoes the test name and the sensor, then adds OK.
            Assert.Equal(new[] { "Standard Self-Test", "AB1234", "OK" }, Next(packets, "RUN TEST").Contents);

            var statuses = new List<TestStatus>();
            Packet packet;
            // Every READING packet up to the first packet of another kind is collected; the loop
            // stops on that packet, which must be TEST DONE.
            while ((packet = Next(packets, null)).Description == "READING")
                statuses.Add(Reading(packet).UnitReadout.TestResult.Status);
            Assert.Equal("TEST DONE", packet.Description);
            Assert.Equal(new[] { "AB1234" }, packet.Contents);
            Assert.Equal(new[] { TestStatus.None, TestStatus.InProgress, TestStatus.InProgress, TestStatus.InProgress, TestStatus.Passed, TestStatus.None }, statuses.ToArray());
            // Nothing reached the refused connection after its ACCESS packet.
            Assert.Equal(0, refused.Count);
        }

        [Fact]
        public void SetEmergencyIsAnsweredWithTheStateAndForcesTheSensorsNextReadingAndEmergencyEmails()
        {
            using (var server = new LocalSmtpServer())
            {
                UseMail(server);
                new EmergencySensorEmailOptionsRepository().InsertOptions(new SensorEmailOptionsWithMessages { SensorUniqueID = "AB1234", IsEnabled = true, EmailAddressGroupName = "Crew" });
                Start();
                var packets = new BlockingCollection<Packet>();
                Connect(packets, "<SERVICE_CHANNEL_CREDENTIAL>");

                // SET EMERGENCY is answered with EMERGENCY STATE True, and the sensor's next
                // reading becomes ForcedAlert although the Warning string parses to
                // EmergencyState.None on its own.
                clients[0].Transmitter.Resume(new Packet { Header = "REQUEST", Description = "SET EMERGENCY", Contents = new[] { "AB1234" } });
                Assert.Equal(new[] { "True" }, Next(packets, "EMERGENCY STATE").Contents);
                Send(Warning);
                Assert.Equal(EmergencyState.ForcedAlert, Reading(Next(packets, "READING")).UnitReadout.EmergencyState);
                WaitUntil(() => server.Output.Contains("END MESSAGE"));

                // UNSET EMERGENCY is answered with False, and the next reading is None again; the
                // two changes send the EMERGENCY mail, then the EMERGENCY CLEARED mail.
                clients[0].Transmitter.Resume(new Packet { Header = "REQUEST", Description = "UNSET EMERGENCY", Contents = new[] { "AB1234" } });
                Assert.Equal(new[] { "False" }, Next(packets, "EMERGENCY STATE").Contents);
                Send(Warning);
                Assert.Equal(EmergencyState.None, Reading(Next(packets, "READING")).UnitReadout.EmergencyState);
                WaitUntil(() => Regex.Matches(server.Output, "END MESSAGE").Count == 2);
                Assert.Matches("Subject: North Field at EMERGENCY at .*(\\n.*)*Subject: North Field at EMERGENCY CLEARED at ", server.Output.Replace("\r", ""));
            }
        }

        /// <summary>
        /// Clients are stopped first, then the service if Start ran, and only then the inherited
        /// Dispose, which the unqualified call here reaches.
        /// </summary>
        void IDisposable.Dispose()
        {
            foreach (var client in clients)
                client.Stop();
            if (isStarted)
                service.Close();
            Dispose();
        }

        /// <summary>
        /// This subclass exists only to reach the protected OnStart and OnStop; OnStart is given
        /// null for its arguments.
        /// </summary>
        private sealed class TestService : BeltaBexService
        {
            public void Open() { OnStart(null); }

            public void Close() { OnStop(); }
        }

        private void Start()
        {
            service.Open();
            isStarted = true;
        }

        /// <summary>
        /// Sends the alert e-mails through the server, to the address group "Crew".
        /// </summary>
        private static void UseMail(LocalSmtpServer server)
        {
            // AddAddressToGroup links the address and the group by their names, so both are
            // inserted before it is called.
            new EmailAddressRepository().InsertAddress(new EmailAddress { AddressString = "crew@site.example" });
            new EmailAddressGroupRepository().InsertGroup(new EmailAddressGroup { GroupName = "Crew" });
            new EmailAddressGroupAddressesRepository().AddAddressToGroup("crew@site.example", "Crew");
            // These mail settings must be saved before Start, which is why each test calls UseMail
            // first.
            var settings = BeltaBexConfiguration.Default;
            settings.IsUsingEmailNotification = true;
            settings.MailServerAddress = "127.0.0.1";
            settings.MailServerPort = server.Port;
            settings.MailServerSendAs = "beltabex@site.example";
            settings.Save();
        }

        private void Send(params string[] dataStrings)
        {
            using (var sensor = new UdpClient())
            {
                foreach (string dataString in dataStrings)
                {
                    // Each string is sent as ASCII with CRLF appended, one datagram per string,
                    // and the strings are spaced 300 ms apart.
                    byte[] bytes = Encoding.ASCII.GetBytes(dataString + "\r\n");
                    sensor.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, udpPort));
                    Thread.Sleep(300);
                }
            }
        }

        /// <summary>
        /// Connects as the console does, answers REQUEST/CREDENTIALS and returns the ACCESS contents.
        /// </summary>
        private string[] Connect(BlockingCollection<Packet> packets, string credential)
        {
            // The handler is attached before Start so that no packet is missed; Next then takes
            // the packets in order and fails on an unexpected description.
            var client = new ChannelDuplexer(new TcpIpChannel(new IPEndPoint(IPAddress.Loopback, consolePort)), TransmissionMode.ASynchronous);
            client.PacketReceived += (s, e) => packets.Add(e.Packet);
            clients.Add(client);
            client.Start(true);
            Next(packets, "CREDENTIALS");
            client.Transmitter.Resume(new Packet { Header = "REPLY", Description = "CREDENTIALS", Contents = new[] { credential } });
            return Next(packets, "ACCESS").Contents;
        }

        private static Packet Next(BlockingCollection<Packet> packets, string description)
        {
            Packet packet;
            // The test fails if no packet comes within 10 seconds; a null description accepts a
            // packet of any kind.
            Assert.True(packets.TryTake(out packet, 10000), "No packet came.");
            if (description != null)
                Assert.Equal(description, packet.Description);
            return packet;
        }

        private static SensorReadout Reading(Packet packet)
        {
            SensorReadout readout;
            // The packet contents must be the tokens TryFromTokens accepts: the formalized string,
            // the display name and the time.
            Assert.True(SensorReadout.TryFromTokens(packet.Contents, out readout));
            return readout;
        }

        private static string Read(string file)
        {
            // A missing file and a file held by the writing service both raise IOException and
            // give the empty string, so callers simply poll again.
            try
            {
                return File.ReadAllText(file, Encoding.Unicode);
            }
            catch (IOException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Polls every 100 ms and fails with "Timed out." after the given number of seconds, 15 by
        /// default.
        /// </summary>
        private static void WaitUntil(Func<bool> condition, int seconds = 15)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "Timed out.");
                Thread.Sleep(100);
            }
        }
    }
}
