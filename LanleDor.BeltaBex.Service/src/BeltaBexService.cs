/*
 * Runs as a Windows service that receives sensor data strings over UDP or a serial port and routes
 * each readout to XML files, storm logging, FTP upload and alert e-mails, and the router's packets
 * to connected consoles. OnStart builds the router from the stored settings and sensors, then
 * opens a listener for consoles; a link's requests are served only after it sends the credential,
 * and only then is it added to the list the packet worker was given. A console's RELOAD DATA
 * closes the router and builds a new one, and RUN TEST replays a stored sequence through it. The
 * lock on synchronizer serializes every use of the router with that rebuild, and the lock on
 * consoles guards both link lists.
 */
namespace LanleDor.BeltaBex.Service
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Mail;
    using System.ServiceProcess;
    using System.Threading;

    using LanleDor;
    using LanleDor.BeltaBex.Core.IO;
    using LanleDor.BeltaBex.DAL.Model;
    using LanleDor.BeltaBex.DAL.Repositories;
    using LanleDor.BeltaBex.Service.Communications;
    using LanleDor.BeltaBex.Service.Configuration;
    using LanleDor.BeltaBex.Service.IO;
    using LanleDor.BeltaBex.Service.Mail.Alerts;
    using LanleDor.BeltaBex.Service.Net;
    using LanleDor.Core.Data;
    using LanleDor.Diagnostics;
    using LanleDor.Diagnostics.Testing;
    using LanleDor.IO;
    using LanleDor.IO.Licensing;
    using LanleDor.Net;
    using LanleDor.Net.Mail;

    /// <summary>
    /// The BeltaBex service: receives the sensors' data strings and hands their readouts to the
    /// XML files, the storm log, the FTP upload, the alert e-mails and the connected consoles.
    /// </summary>
    public class BeltaBexService : ServiceBase
    {
        #region Constants

        /// <summary>
        /// The UDP port used when the UdpAddress setting names none (it may be "address:port").
        /// </summary>
        public const int DefaultUdpPort = 5000;

        /// <summary>
        /// The console connects to this port of 127.0.0.1; ClientConnectionsAddress may name
        /// another as "address:port".
        /// </summary>
        public const int ClientConnectionsPort = 800;

        /// <summary>
        /// The credential the console sends in its REPLY/CREDENTIALS packet.
        /// </summary>
        private const string ChannelCredential = "<SERVICE_CHANNEL_CREDENTIAL>";

        /// <summary>
        /// Milliseconds RunTest sleeps after each string, so a sequence plays at one string a
        /// second.
        /// </summary>
        private const int TestStringInterval = 1000;

        #endregion

        #region Private Fields

        /// <summary>
        /// Start, stop, reload, packet dispatch and test strings use the router only while holding
        /// this, so none of them reaches a router that a reload has closed but not yet replaced.
        /// </summary>
        private readonly object synchronizer = new object();

        /// <summary>
        /// Every open console link, and the ones that gave the credential (which get readings).
        /// Both are guarded by a lock on <see cref="consoles"/>.
        /// </summary>
        private readonly List<ChannelDuplexer> connections = new List<ChannelDuplexer>();
        private readonly List<ChannelDuplexer> consoles = new List<ChannelDuplexer>();

        private ChannelListener listener;
        /// <summary>
        /// Replaced by a new instance on every reload; read it only under synchronizer.
        /// </summary>
        private SensorReadoutRouter router;

        #endregion

        #region Constructors

        public BeltaBexService()
        {
            this.ServiceName = "BeltaBex";
        }

        #endregion

        #region ServiceBase Overrides

        protected override void OnStart(string[] args)
        {
            // The renewal service is set first; OpenRouter then loads the licence and its
            // auto-renewal settings, and only after both does the monitor start.
            ProductLicenseMonitor.LicenseService = new LicenseService(AppConfiguration.LicenseRenewalBaseUri);
            lock (this.synchronizer)
            {
                this.OpenRouter();
            }

            // The hourly check renews an expired licence when auto-renewal is set; the console
            // checks at its own start, so this one does not.
            ProductLicenseMonitor.Start();

            this.listener = new ChannelListener(ParseEndPoint(BeltaBexConfiguration.Default.ClientConnectionsAddress, IPAddress.Loopback, ClientConnectionsPort));
            // The handler is attached before Start, so no accepted link arrives without it.
            this.listener.Accepted += this.listener_Accepted;
            this.listener.Start();
        }

        protected override void OnStop()
        {
            // The listener stops first, so no new link can join the lists while they are emptied
            // below.
            this.listener.Stop();

            lock (this.synchronizer)
            {
                // Taking the lock means the router is closed only after any dispatch or test
                // string in progress has finished with it.
                this.router.Close();
            }

            lock (this.consoles)
            {
                // connections holds every link and consoles only the credentialed subset, so
                // stopping everything in connections covers both.
                foreach (ChannelDuplexer connection in this.connections)
                {
                    connection.Stop();
                }
                this.connections.Clear();
                this.consoles.Clear();
            }

            ProductLicenseMonitor.Stop();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the settings and the sensors, builds the receiver, the outputs and the router, and
        /// opens the router. RELOAD DATA closes the router and calls this again.
        /// </summary>
        private void OpenRouter()
        {
            BeltaBexConfiguration settings = BeltaBexConfiguration.Default;
            // Load runs on every open, including each RELOAD DATA.
            settings.Load();
            // The licence is read again on RELOAD DATA, which the console sends after a new key.
            ProductLicense license = ProductLicenseMonitor.License = new ProductLicense(Path.Combine(BeltaBexConfiguration.ProgramDataDirectory, "beltabex.lic"));
            ProductLicenseMonitor.AutoRenew = settings.LicenseAutoRenewal;
            ProductLicenseMonitor.AutoRenewalAccountID = settings.LicenseAutoRenewalAccountId;
            List<Sensor> sensors = new SensorRepository().GetSensors();

            // A UdpAddress of "" listens on every local address at port 5000; any method other
            // than UdpPacket uses the SerialPort setting.
            Receiver receiver = settings.DataReceiveMethod == DataReceptionMethod.UdpPacket
                ? (Receiver)new UdpReceiver(ParseEndPoint(settings.UdpAddress, IPAddress.Any, DefaultUdpPort))
                : new SerialReceiver(settings.SerialPort);

            var readoutOutput = new WorkerOutputManager<SensorReadout>();

            // XML writing follows the licence's IsXmlAllowed; only sensors with an XmlFolderPath
            // get a file, whose path comes from that folder and the sensor's UniqueID.
            var xmlOutput = new XmlOutputWorker(new OutdatedXmlFileMarker(new UnicodeFileSystem())) { IsXmlOutputEnabled = license.IsXmlAllowed };
            foreach (Sensor sensor in sensors.Where(s => !string.IsNullOrEmpty(s.XmlFolderPath)))
            {
                xmlOutput.Files.Add(new XmlOutputFile(sensor.UniqueID, XmlOutputFile.CreateFilePath(sensor.XmlFolderPath, sensor.UniqueID)));
            }
            readoutOutput.Tasks.Add(xmlOutput);

            // Storm logging covers only sensors that opt in and have an XML folder, keyed by
            // UniqueID; UniqueID is UNIQUE in the Sensors table, so ToDictionary meets no
            // duplicate key.
            readoutOutput.Tasks.Add(new LightningStatusChangeLoggerWorker(new LightningStatusChangeLogger(sensors
                .Where(s => s.UseLiveDataFolderForStormLogging && !string.IsNullOrEmpty(s.XmlFolderPath))
                .ToDictionary(s => s.UniqueID, s => s.XmlFolderPath))));

            // Upload needs both the setting and the licence; an FtpUploadInterval of 5 gives an
            // UploadInterval of 300.
            if (settings.IsUsingXmlToFtp && license.IsXmlToFtpAllowed)
            {
                readoutOutput.Tasks.Add(new XmlUploader(settings.FtpServerAddress, settings.FtpServerPort,
                    new NetworkCredential(settings.FtpServerUsername, settings.FtpServerPassword), settings.FtpSensorList.ToArray())
                {
                    // The setting is in minutes; the uploader counts seconds.
                    UploadInterval = settings.FtpUploadInterval * 60
                });
            }

            // With notification off no e-mail task is added; with it on, all five alert tasks are
            // added even when some have no groups.
            if (settings.IsUsingEmailNotification)
            {
                foreach (Worker<SensorReadout> task in CreateEmailAlertTasks(settings, sensors))
                {
                    readoutOutput.Tasks.Add(task);
                }
            }

            var packetOutput = new WorkerOutputManager<Packet>();
            // The worker is handed the same list object that DispatchPacket adds credentialed
            // links to.
            packetOutput.Tasks.Add(new ConsolePacketWorker(this.consoles));

            // The reading cache is built from this load's sensors, so each reload gives the new
            // router a new cache.
            this.router = new SensorReadoutRouter(receiver, sensors, readoutOutput, packetOutput, new SensorReadingCache(sensors));
            this.router.Open();
        }

        /// <summary>
        /// The e-mail sensor groups send their messages on warning and red alert; each sensor's own
        /// options add a group of that sensor alone for each alert it e-mails.
        /// </summary>
        private static IEnumerable<Worker<SensorReadout>> CreateEmailAlertTasks(BeltaBexConfiguration settings, IEnumerable<Sensor> sensors)
        {
            // Each list gathers the groups for one alert kind and feeds one task at the end.
            var lightningGroups = new List<LightningEmailGroup>();
            var emergencyGroups = new List<EmergencyEmailGroup>();
            var dataOldGroups = new List<SingleSensorEmailGroup>();
            var testFailGroups = new List<SingleSensorEmailGroup>();
            var testPassGroups = new List<SingleSensorEmailGroup>();

            // Only groups with stored options take part, and their one set of options and messages
            // is registered under both the Warning and the RedAlert keys.
            foreach (EmailSensorGroup sensorGroup in new EmailSensorGroupRepository().GetGroups().Where(g => g.EmailOptions != null))
            {
                EmailSensorGroupEmailOptions options = sensorGroup.EmailOptions;
                // Only enabled allowances with a DayOfWeek of 0 or more are kept, each turned into
                // a DaySpan.
                DaySpan[] allowances = new EmailSensorGroupEmailTimeAllowancesRepository().SelectByGroupName(sensorGroup.Name)
                    .Where(a => a.IsEnabled && a.DayOfWeek >= 0).Select(a => CreateDaySpan(a.DayOfWeek, a.StartTime, a.EndTime)).ToArray();
                var group = new LightningEmailGroup(sensorGroup.Sensors.Select(s => s.UniqueID).ToArray(), sensorGroup.Name, allowances);
                AddMessageOptions(settings, group, AlertMessageOptionKeys.Warning, options, options.OnAlertEmailMessageName, options.OffAlertEmailMessageName);
                AddMessageOptions(settings, group, AlertMessageOptionKeys.RedAlert, options, options.OnAlertEmailMessageName, options.OffAlertEmailMessageName);
                lightningGroups.Add(group);
            }

            // Each sensor is read again from the repository by UniqueID, and the options of that
            // copy are used rather than those of the list passed in.
            foreach (Sensor sensor in sensors.Select(s => new SensorRepository().GetSensor(s.UniqueID)))
            {
                string[] uniqueIDs = new[] { sensor.UniqueID };
                DaySpan[] allowances = new SensorEmailTimeAllowancesRepository().SelectByUniqueID(sensor.UniqueID)
                    .Where(a => a.IsEnabled && a.DayOfWeek >= 0).Select(a => CreateDaySpan(a.DayOfWeek, a.StartTime, a.EndTime)).ToArray();

                // Every sensor makes its own single-sensor groups named by its DisplayName, and
                // all of them share that sensor's allowances.
                var lightning = new LightningEmailGroup(uniqueIDs, sensor.DisplayName, allowances);
                var warning = sensor.WarningSensorEmailOptions;
                var redAlert = sensor.RedAlertSensorEmailOptions;
                // The null-conditional names let a sensor without warning or red-alert options
                // pass null options, which AddMessageOptions ignores.
                AddMessageOptions(settings, lightning, AlertMessageOptionKeys.Warning, warning, warning?.OnAlertEmailMessageName, warning?.OffAlertEmailMessageName);
                AddMessageOptions(settings, lightning, AlertMessageOptionKeys.RedAlert, redAlert, redAlert?.OnAlertEmailMessageName, redAlert?.OffAlertEmailMessageName);
                lightningGroups.Add(lightning);

                var emergency = new EmergencyEmailGroup(uniqueIDs, sensor.DisplayName, allowances);
                var emergencyOptions = sensor.EmergencySensorEmailOptions;
                AddMessageOptions(settings, emergency, AlertMessageOptionKeys.Emergency, emergencyOptions, emergencyOptions?.OnAlertEmailMessageName, emergencyOptions?.OffAlertEmailMessageName);
                emergencyGroups.Add(emergency);

                // These three pass no message names, so their messages always have an empty body
                // and a dynamic subject.
                dataOldGroups.Add(CreateSingleSensorGroup(settings, sensor, allowances, AlertMessageOptionKeys.DataOld, sensor.DataOldSensorEmailOptions));
                testFailGroups.Add(CreateSingleSensorGroup(settings, sensor, allowances, AlertMessageOptionKeys.TestFailed, sensor.TestFailSensorEmailOptions));
                testPassGroups.Add(CreateSingleSensorGroup(settings, sensor, allowances, AlertMessageOptionKeys.TestPassed, sensor.TestPassSensorEmailOptions));
            }

            // With no MailServerUserName, Credentials stays null.
            var mailServer = new MailServerSettings
            {
                Host = settings.MailServerAddress,
                Port = settings.MailServerPort,
                EnableSsl = settings.IsMailServerUsingSsl,
                Credentials = string.IsNullOrEmpty(settings.MailServerUserName) ? null : new NetworkCredential(settings.MailServerUserName, settings.MailServerPassword)
            };

            // Groups left with no message options are dropped, so a sensor whose alerts are all
            // disabled sends nothing; a task may still receive an empty array.
            return new Worker<SensorReadout>[]
            {
                new LightningEmailAlertTask(lightningGroups.Where(g => g.MessageOptions.Count > 0).ToArray(), mailServer),
                new EmergencyEmailAlertTask(emergencyGroups.Where(g => g.MessageOptions.Count > 0).ToArray(), mailServer),
                new DataOldEmailAlertTask(dataOldGroups.Where(g => g.MessageOptions.Count > 0).ToArray(), mailServer),
                new TestFailEmailAlertTask(testFailGroups.Where(g => g.MessageOptions.Count > 0).ToArray(), mailServer),
                new TestPassedEmailAlertTask(testPassGroups.Where(g => g.MessageOptions.Count > 0).ToArray(), mailServer)
            };
        }

        private static SingleSensorEmailGroup CreateSingleSensorGroup(BeltaBexConfiguration settings, Sensor sensor, DaySpan[] allowances, string key, SensorEmailOptions options)
        {
            var group = new SingleSensorEmailGroup(sensor.UniqueID, sensor.DisplayName, allowances);
            // Null names make CreateMessage skip the lookup: empty subject and body,
            // UseDynamicSubject true.
            AddMessageOptions(settings, group, key, options, null, null);
            return group;
        }

        /// <summary>
        /// Adds the messages of enabled options under the key. A message that is not chosen is sent
        /// with an empty body, and every message without a custom subject gets the dynamic one.
        /// </summary>
        private static void AddMessageOptions(BeltaBexConfiguration settings, EmailGroup group, string key, EmailOptions options, string onAlertMessageName, string offAlertMessageName)
        {
            // Missing or disabled options add no key, which can leave the group empty and filtered
            // out in CreateEmailAlertTasks.
            if (options == null || !options.IsEnabled)
            {
                return;
            }

            // With no address group named, both messages go out with no recipients.
            EmailAddressGroup addresses = options.EmailAddressGroupName == null ? null : new EmailAddressGroupRepository().GetGroup(options.EmailAddressGroupName);
            // The indexer replaces any earlier entry under the same key, so each key holds one
            // pair of messages per group.
            group.MessageOptions[key] = new EmailMessageOptions
            {
                ActivatedMessage = CreateMessage(settings, addresses, onAlertMessageName),
                DeactivatedMessage = CreateMessage(settings, addresses, offAlertMessageName)
            };
        }

        private static DynamicMailMessage CreateMessage(BeltaBexConfiguration settings, EmailAddressGroup addresses, string messageName)
        {
            // A null name skips the repository and gives a message with an empty subject and body
            // and the dynamic subject.
            EmailMessage stored = messageName == null ? null : new EmailMessageRepository().GetMessage(messageName);
            var message = new DynamicMailMessage
            {
                From = new MailAddress(settings.MailServerSendAs),
                UseDynamicSubject = stored == null || !stored.UseCustomSubject,
                Subject = stored == null ? string.Empty : stored.CustomSubject,
                Body = stored == null ? string.Empty : stored.MessageBody
            };

            // Every address goes to Bcc when HideEmailRecipients is set, otherwise to To; a null
            // group gives an empty loop.
            foreach (EmailAddress address in addresses == null ? new List<EmailAddress>() : addresses.EmailAddresses)
            {
                (settings.HideEmailRecipients ? message.Bcc : message.To).Add(address.AddressString);
            }

            return message;
        }

        /// <summary>
        /// Times are the "h:mm tt" text of the console's time picker.
        /// </summary>
        private static DaySpan CreateDaySpan(int dayOfWeek, string startTime, string endTime)
        {
            // For example, 1 with "9:00 AM" and "5:30 PM" gives Monday 09:00 to 17:30; the int is
            // cast straight to DayOfWeek, where 0 is Sunday, and only the time of day of each
            // parse is kept.
            return new DaySpan((DayOfWeek)dayOfWeek,
                DateTime.Parse(startTime, CultureInfo.InvariantCulture).TimeOfDay,
                DateTime.Parse(endTime, CultureInfo.InvariantCulture).TimeOfDay);
        }

        /// <summary>
        /// "address" or "address:port"; an empty setting gives the default address.
        /// </summary>
        private static IPEndPoint ParseEndPoint(string setting, IPAddress defaultAddress, int defaultPort)
        {
            string[] parts = (setting ?? string.Empty).Split(':');
            return new IPEndPoint(parts[0].Length == 0 ? defaultAddress : IPAddress.Parse(parts[0]),
                parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : defaultPort);
        }

        #endregion

        #region Console Link

        /// <summary>
        /// Asks a new console for its credential; it gets readings once it has given it.
        /// </summary>
        private void listener_Accepted(ChannelDuplexer duplexer)
        {
            // A new link joins connections at once but joins consoles only when DispatchPacket
            // accepts its credential.
            lock (this.consoles)
            {
                this.connections.Add(duplexer);
            }

            // Each handler captures its own duplexer, so packets and closing apply to the link
            // they came from.
            duplexer.PacketReceived += (sender, e) => this.DispatchPacket(duplexer, e.Packet);
            // Closing drops the link from both lists, so it gets no more readings.
            duplexer.Closed += (sender, e) =>
            {
                lock (this.consoles)
                {
                    this.connections.Remove(duplexer);
                    this.consoles.Remove(duplexer);
                }
            };

            // The service opens the exchange by asking the link for its credential.
            duplexer.Transmitter.Resume(new Packet { Header = "REQUEST", Description = "CREDENTIALS" });
        }

        private void DispatchPacket(ChannelDuplexer duplexer, Packet packet)
        {
            try
            {
                // Membership is read once under the lock and used for the rest of this dispatch,
                // so the lock on consoles is not held through router work.
                bool isConsole;
                lock (this.consoles)
                {
                    isConsole = this.consoles.Contains(duplexer);
                }

                // Any link may send its credential, and a reply is always sent, whether accepted
                // or not.
                if (packet.Header == "REPLY" && packet.Description == "CREDENTIALS")
                {
                    // Only a first content equal to ChannelCredential is accepted; null or empty
                    // contents are refused, since FirstOrDefault then yields null.
                    bool isAccepted = packet.Contents != null && packet.Contents.FirstOrDefault() == ChannelCredential;

                    // The contents are "True" or "False", an error text only on refusal, and the
                    // receiving channel's packet size in invariant digits.
                    duplexer.Transmitter.Resume(new Packet
                    {
                        Header = "REPLY",
                        Description = "ACCESS",
                        Contents = new string[]
                        {
                            isAccepted.ToString(),
                            isAccepted ? string.Empty : "The service link credential was not accepted.",
                            duplexer.Receiver.Channel.PacketSize.ToString(CultureInfo.InvariantCulture)
                        }
                    });

                    // The check keeps a link that sends the credential again from being added
                    // twice.
                    if (isAccepted && !isConsole)
                    {
                        lock (this.consoles)
                        {
                            this.consoles.Add(duplexer);
                        }
                    }
                }
                else if (!isConsole)
                {
                    // Requests from a link that has not given the credential are not served.
                }
                else if (packet.Header == "MESSAGE" && packet.Description == "RELOAD DATA")
                {
                    // Close and reopen happen under one lock, so no packet or test string reaches
                    // the router between them.
                    lock (this.synchronizer)
                    {
                        this.router.Close();
                        this.OpenRouter();
                    }
                }
                else if (packet.Header == "REQUEST" && packet.Description == "RUN TEST")
                {
                    // Contents[0] is the sequence name and Contents[1] the UniqueID to play it as.
                    this.RunTest(duplexer, packet.Contents[0], packet.Contents[1]);
                }
                else
                {
                    lock (this.synchronizer)
                    {
                        // Any other packet from a credentialed link goes to the router together
                        // with the link it came on.
                        this.router.DispatchPacket(duplexer, packet);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported here rather than escaping into the duplexer's PacketReceived
                // event.
                ErrorReporting.Report(ex);
            }
        }

        /// <summary>
        /// Plays the sequence's strings, with the sensor's ID in place of theirs, through the
        /// router as if the receiver had received them, one a second; then sends TEST DONE.
        /// </summary>
        private void RunTest(ChannelDuplexer duplexer, string sequenceName, string uniqueID)
        {
            // The sequence is looked up by name among those under TestSequencesPath; null means no
            // match.
            DataStringTestSequence sequence = DataStringTestSequence.GetAvailableTestSequences(AppConfiguration.TestSequencesPath).FindByName(sequenceName);

            // The reply goes out before any string plays, saying OK or that the sequence was not
            // found.
            duplexer.Transmitter.Resume(new Packet
            {
                Header = "REPLY",
                Description = "RUN TEST",
                Contents = new string[] { sequenceName, uniqueID, sequence != null ? "OK" : "Test sequence not found." }
            });

            if (sequence == null)
            {
                return;
            }

            // The replay runs on a background thread so its sleeps do not hold up packet dispatch
            // and do not keep the process alive.
            new Thread(() =>
            {
                foreach (string dataString in sequence.DataStrings)
                {
                    // Strings shorter than 33 characters pass unchanged; longer ones have the six
                    // characters from index 27 (27 + 6 = 33) replaced by uniqueID, so a
                    // 40-character string keeps characters 0 to 26, then the ID, then 33 to 39.
                    string sensorString = dataString.Length < 33 ? dataString : dataString.Remove(27, 6).Insert(27, uniqueID);
                    lock (this.synchronizer)
                    {
                        // The router is read under synchronizer for each string, so a reload
                        // between strings sends the rest to the new router.
                        this.router.receiver_StringReceived(this, new StringReceivedEventArgs(sensorString));
                    }
                    Thread.Sleep(TestStringInterval);
                }

                // TEST DONE carries the UniqueID the sequence was played as.
                duplexer.Transmitter.Resume(new Packet { Header = "MESSAGE", Description = "TEST DONE", Contents = new string[] { uniqueID } });
            }) { IsBackground = true }.Start();
        }

        #endregion
    }
}
