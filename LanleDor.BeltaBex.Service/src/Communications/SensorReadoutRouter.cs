/*
 * Turns strings raised by the receiver's StringReceived event into sensor readouts, sends them to
 * two output managers, and answers emergency-state request packets. The constructor attaches the
 * handler. Each incoming string is checked by IsDataStringOkToProcess, built into a readout by the
 * shared SensorReadingCache (attributed to an enabled primary sensor when one exists) and passed
 * to SendReadoutToOutput. DispatchPacket changes the cache's forced-emergency set, which later
 * readouts pick up when the cache formalises them. Open starts both output managers before the
 * receiver, and Close stops the receiver before them, so these two calls never leave the receiver
 * running while the outputs are stopped.
 */
namespace LanleDor.BeltaBex.Service.Communications
{
    using System;
    using System.Linq;
    using System.Diagnostics;
    using System.Collections.Generic;

    using LanleDor;
    using LanleDor.Diagnostics;
    using LanleDor.Net;
    using LanleDor.Core.Data;
    using LanleDor.Core.Hardware;
    using LanleDor.BeltaBex.DAL.Model;

    public class SensorReadoutRouter
    {
        #region Private Fields

        private static readonly TraceSource trace = new TraceSource("DataReception");

        private Receiver receiver;
        private readonly IEnumerable<Sensor> sensors;
        /// <summary>
        /// Serialises the StringReceived handler, so readouts from concurrent events are built and
        /// sent one at a time, in the order the lock is taken.
        /// </summary>
        private readonly object Synchronizer = new object();

        #endregion

        #region Constructors

        public SensorReadoutRouter(Receiver receiver, IEnumerable<Sensor> sensors, WorkerOutputManager<SensorReadout> sensorReadoutOutputManager, WorkerOutputManager<Packet> packetOutputManager, SensorReadingCache cache)
        {
            this.receiver = receiver;
            this.sensors = sensors;

            this.SensorReadoutOutputManager = sensorReadoutOutputManager;
            this.PacketOutputManager = packetOutputManager;

            this.Cache = cache;

            this.receiver.StringReceived += new EventHandler<StringReceivedEventArgs>(receiver_StringReceived);

            trace.TraceInformation("Created sensor data router.");
        }

        #endregion

        #region Properties

        public SensorReadingCache Cache { get; private set; }

        public WorkerOutputManager<SensorReadout> SensorReadoutOutputManager { get; private set; }

        public WorkerOutputManager<Packet> PacketOutputManager { get; private set; }

        #endregion

        #region Private Event Handlers

        /// <summary>
        /// Handles receiver_StringReceived events by checking if the given string is valid. The string is then
        /// processed and routed to the output managers if it is deemed valid.
        /// </summary>
        internal void receiver_StringReceived(object sender, StringReceivedEventArgs e)
        {
            lock (this.Synchronizer)
            {
                // The outer catch covers the trace calls and the validation, so no exception
                // escapes into the receiver that raised the event. The inner catch reports a
                // string that failed during processing and lets the handler return normally.
                try
                {
                    trace.TraceInformation("StringReceived event handled by sensor readout router. Routing string...");

                    if (this.IsDataStringOkToProcess(e.ReceivedString))
                    {
                        try
                        {
                            trace.TraceInformation(string.Format("String valid. Processing string: '{0}'", e.ReceivedString));
                            this.ProcessDataString(e.ReceivedString);
                        }
                        catch (Exception ex)
                        {
                            ErrorReporting.Report(ex);
                        }
                    }
                    else
                    {
                        trace.TraceEvent(TraceEventType.Warning, 0, string.Format("Invalid data string received: '{0}'", e.ReceivedString));
                    }
                }
                catch (Exception ex)
                {
                    ErrorReporting.Report(ex);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Processes a given data string into a <see cref="SensorReadout"/> and sends it to the <see cref="SensorReadoutOutputManager"/> and/or
        /// <see cref="PacketOutputManager"/>.
        /// </summary>
        private void ProcessDataString(string dataString)
        {
            SensorReadout sensorReadout = null;

            // When an enabled primary sensor exists, every accepted string is attributed to it
            // whatever ID the string carries; a disabled primary sensor beside it is passed over.
            var primarySensor = this.sensors.FirstOrDefault(s => s.IsPrimary && s.IsEnabled);
            if (primarySensor != null && primarySensor.IsEnabled)
            {
                sensorReadout = this.Cache.Process(dataString, primarySensor.UniqueID);
            }
            else
            {
                // Without an enabled primary, the cache takes the ID from the string itself, and a
                // string with no parsable ID is attributed to TG0000.
                sensorReadout = this.Cache.Process(dataString);
            }

            this.SendReadoutToOutput(sensorReadout);
        }

        /// <summary>
        /// Returns false on any exception. More than one sensor may be marked primary.
        /// </summary>
        public bool IsDataStringOkToProcess(string dataString)
        {
            try
            {
                // Duplicate UniqueIDs among the sensors make SingleOrDefault throw, and the catch
                // below turns that into false.
                if (DataStringParser.IsDataStringValid(dataString))
                {
                    string uniqueID = DataStringParser.ParseUniqueID(dataString);
                    // Counts any sensor marked primary, enabled or not, while ProcessDataString
                    // only re-attributes to an enabled one.
                    bool isPrimarySensorConfigured = this.sensors.Any(s => s.IsPrimary);

                    // A string without an ID can only be attributed through a primary sensor, so
                    // it is accepted exactly when one is configured.
                    if (string.IsNullOrEmpty(uniqueID))
                        return isPrimarySensorConfigured;

                    // A formalised string is checked against its own ID even when a primary
                    // exists, and it must match an enabled sensor.
                    if (DataStringParser.IsDataStringFormalized(dataString))
                    {
                        var sensor = this.sensors.SingleOrDefault(s => s.UniqueID == uniqueID);
                        return sensor != null && sensor.IsEnabled;
                    }
                    else
                    {
                        // An unformalised string is accepted whatever its ID when a primary
                        // exists. For example, with an enabled primary A and a disabled B, an
                        // unformalised string carrying B's ID passes and becomes a readout for A,
                        // while a formalised string carrying B's ID is rejected.
                        if (isPrimarySensorConfigured)
                            return true;
                        var sensor = this.sensors.SingleOrDefault(s => s.UniqueID == uniqueID);
                        return sensor != null && sensor.IsEnabled;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        public void Close()
        {
            this.receiver.Stop();
            this.SensorReadoutOutputManager.StopAll();
            this.PacketOutputManager.StopAll();
        }

        public void Open()
        {
            this.SensorReadoutOutputManager.StartAll();
            this.PacketOutputManager.StartAll();
            this.receiver.Start();
        }

        private void SendReadoutToOutput(SensorReadout readout)
        {
            // Each manager gets output only when it has tasks, so when there are no packet tasks
            // the readout is never tokenised.
            if (this.SensorReadoutOutputManager.Tasks.Count > 0)
                this.SensorReadoutOutputManager.Output(readout);

            if (this.PacketOutputManager.Tasks.Count > 0)
            {
                Packet readoutPacket = new Packet
                {
                    Header = "MESSAGE",
                    Description = "READING",
                    Contents = readout.Tokenize()
                };

                this.PacketOutputManager.Output(readoutPacket);
            }
        }

        /// <summary>
        /// Only REQUEST packets with one of three descriptions are acted on; any other packet is
        /// ignored and gets no reply. Each handled request is answered with a REPLY / EMERGENCY
        /// STATE packet. Its single entry is the bool's ToString, True or False, and it tells
        /// whether any sensor at all is forced, not only the one named.
        /// </summary>
        internal void DispatchPacket(ChannelDuplexer duplexer, Packet packet)
        {
            if (packet.Header == "REQUEST")
            {
                if (packet.Description == "EMERGENCY STATE")
                {
                    Packet reply = new Packet
                    {
                        Header = "REPLY",
                        Description = "EMERGENCY STATE",
                        Contents = new string[] { this.Cache.IsEmergencyForced.ToString() }
                    };

                    duplexer.Transmitter.Resume(reply);
                }
                else if (packet.Description == "SET EMERGENCY")
                {
                    // Contents must hold at least one entry; an ID that fails validation changes
                    // nothing but the state is still answered.
                    if (packet.Contents[0] == "ALL")
                        this.Cache.SetEmergencyStateForAll(true);
                    else if (UniqueId.IsValid(packet.Contents[0]))
                        this.Cache.SetEmergencyState(packet.Contents[0], true);

                    // SetEmergencyState adds any valid ID, configured or not, so after a valid
                    // single ID the reply reads True. ALL adds only the configured sensors' IDs.
                    Packet reply = new Packet
                    {
                        Header = "REPLY",
                        Description = "EMERGENCY STATE",
                        Contents = new string[] { this.Cache.IsEmergencyForced.ToString() }
                    };

                    duplexer.Transmitter.Resume(reply);
                }
                else if (packet.Description == "UNSET EMERGENCY")
                {
                    // ALL empties the whole set, including IDs that match no configured sensor. A
                    // single valid ID removes just that entry, and an ID that is not in the set
                    // changes nothing.
                    if (packet.Contents[0] == "ALL")
                        this.Cache.SetEmergencyStateForAll(false);
                    else if (UniqueId.IsValid(packet.Contents[0]))
                        this.Cache.SetEmergencyState(packet.Contents[0], false);

                    Packet reply = new Packet
                    {
                        Header = "REPLY",
                        Description = "EMERGENCY STATE",
                        Contents = new string[] { this.Cache.IsEmergencyForced.ToString() }
                    };

                    duplexer.Transmitter.Resume(reply);
                }
            }
        }
        #endregion
    }
}
