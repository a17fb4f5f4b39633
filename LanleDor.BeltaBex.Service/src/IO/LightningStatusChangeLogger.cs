/*
 * Records, per sensor, when a lightning storm's warning and red alert were first seen. On the next
 * all-clear readout it appends one summary line for that storm to a monthly text file under the
 * sensor's folder. Only sensors listed in FoldersDictionary are tracked. The per-sensor times are
 * emptied once the line has been attempted, so the next warning or red alert starts a new storm.
 * Readouts taken while a test is in progress are ignored.
 */
namespace LanleDor.BeltaBex.Service.IO
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    using LanleDor;
    using LanleDor.Diagnostics;
    using LanleDor.Core.Data;
    using LanleDor.Core.Hardware;

    public class LightningStatusChangeLogger
    {
        #region Private Fields

        /// <summary>
        /// Maps a UniqueID to the first time each alert kind was seen in that sensor's open storm.
        /// An entry is added on the sensor's first logged readout and is afterwards only emptied,
        /// never removed.
        /// </summary>
        private readonly Dictionary<string, Dictionary<LightningAlert, DateTime>> changesDictionary =
            new Dictionary<string, Dictionary<LightningAlert, DateTime>>();

        #endregion

        #region Constructors

        /// <summary>
        /// FoldersDictionary maps a UniqueID to the base folder that holds that sensor's storm
        /// files.
        /// </summary>
        public LightningStatusChangeLogger(Dictionary<string, string> foldersDictionary)
        {
            if (foldersDictionary == null)
                throw new ArgumentNullException("foldersDictionary");

            this.FoldersDictionary = foldersDictionary;
        }

        #endregion

        #region Properties

        public Dictionary<string, string> FoldersDictionary { get; private set; }

        #endregion

        #region Public methods

        public void Log(SensorReadout readout)
        {
            if (readout == null)
                throw new ArgumentNullException("readout");

            // In-progress test readouts neither open nor close a storm.
            if (readout.UnitReadout.TestResult.Status == TestStatus.InProgress)
                return;

            if (FoldersDictionary.ContainsKey(readout.UnitReadout.UniqueID))
            {
                if (!changesDictionary.ContainsKey(readout.UnitReadout.UniqueID))
                    changesDictionary.Add(readout.UnitReadout.UniqueID, new Dictionary<LightningAlert, DateTime>());

                Dictionary<LightningAlert, DateTime> xmlFileReadoutChanges = changesDictionary[readout.UnitReadout.UniqueID];

                // Red alert is checked before the distance test, so a red alert readout with a
                // distance above zero is recorded only as a red alert.
                if (readout.WeatherReadout.LightningAlert == LightningAlert.RedAlert)
                {
                    // Only the first red alert time is kept; later red alert readouts in the same
                    // storm leave it unchanged.
                    if (!xmlFileReadoutChanges.ContainsKey(LightningAlert.RedAlert))
                        xmlFileReadoutChanges.Add(LightningAlert.RedAlert, SystemTime.Now);
                    return;
                }
                else if (readout.WeatherReadout.Ad > 0)
                {
                    // A readout that is not a red alert but has Ad above zero records the first
                    // Warning time in the same way.
                    if (!xmlFileReadoutChanges.ContainsKey(LightningAlert.Warning))
                        xmlFileReadoutChanges.Add(LightningAlert.Warning, SystemTime.Now);
                    return;
                }
                else if (readout.WeatherReadout.LightningAlert == LightningAlert.AllClear)
                {
                    // A safe readout closes a storm only when a red alert or lightning-in-area time
                    // is recorded; a safe readout with nothing open writes nothing.
                    if (xmlFileReadoutChanges.ContainsKey(LightningAlert.Warning) || xmlFileReadoutChanges.ContainsKey(LightningAlert.RedAlert))
                    {
                        // Add would throw on a duplicate key, but the clear in the finally block
                        // always empties the dictionary after this add, so an AllClear key is
                        // never already present here.
                        xmlFileReadoutChanges.Add(LightningAlert.AllClear, SystemTime.Now);

                        try
                        {
                            // The file is chosen by the time of writing, not by the storm's start.
                            // A storm opened in one month and cleared in the next lands in the
                            // later month's file, and in the later year's folder when the year
                            // changes.
                            DateTime currentTime = SystemTime.Now;

                            string path = Path.Combine(FoldersDictionary[readout.UnitReadout.UniqueID], "storms", string.Format("{0:0000}", currentTime.Year));

                            Directory.CreateDirectory(path);
                            // For example, ID A1 cleared in March writes to the folder's
                            // storms/<year>/A1-03.txt, with the year padded to four digits and the
                            // month to two.
                            string fileName = string.Format("{0}-{1:00}.txt", readout.UnitReadout.UniqueID, currentTime.Month);

                            // Append mode creates the file when it is absent and adds each storm
                            // as a new line after the earlier ones.
                            using (FileStream outputFileStream = File.Open(Path.Combine(path, fileName), FileMode.Append, FileAccess.Write))
                            using (StreamWriter outputWriter = new StreamWriter(outputFileStream, Encoding.ASCII))
                            {
                                StringBuilder logBuilder = new StringBuilder();

                                // The line reads [CWB t, RAB t, ACB t, FCC f]. A missing warning
                                // or red alert time shows as -, times use a 12-hour clock with
                                // AM/PM, and FCC comes from the clearing readout.
                                logBuilder.Append("[");

                                // Warning (4) - CWB
                                if (xmlFileReadoutChanges.ContainsKey(LightningAlert.Warning))
                                    logBuilder.AppendFormat("CWB {0},", xmlFileReadoutChanges[LightningAlert.Warning].ToString("MM/dd/yy hh:mm:ss tt"));
                                else
                                    logBuilder.Append("CWB -,");

                                // RedAlert (8) - RAB
                                if (xmlFileReadoutChanges.ContainsKey(LightningAlert.RedAlert))
                                    logBuilder.AppendFormat(" RAB {0},", xmlFileReadoutChanges[LightningAlert.RedAlert].ToString("MM/dd/yy hh:mm:ss tt"));
                                else
                                    logBuilder.Append(" RAB -,");

                                // AllClear (1) - ACB
                                if (xmlFileReadoutChanges.ContainsKey(LightningAlert.AllClear))
                                    logBuilder.AppendFormat(" ACB {0}, FCC {1}",
                                        xmlFileReadoutChanges[LightningAlert.AllClear].ToString("MM/dd/yy hh:mm:ss tt"),
                                        readout.WeatherReadout.Fcc);
                                else
                                    logBuilder.Append(" ACB -");

                                logBuilder.Append("]");

                                outputWriter.WriteLine(logBuilder);
                            }

                            return;
                        }
                        catch (IOException ex)
                        {
                            // Only IOException is reported and swallowed here; any other exception
                            // propagates to the caller after the finally block has run.
                            ErrorReporting.Report(ex);

                            return;
                        }
                        finally
                        {
                            // Clearing here ends the storm whether or not the line was written, so
                            // a failed write drops that storm's record.
                            xmlFileReadoutChanges.Clear();
                        }
                    }
                }
            }
        }

        #endregion
    }
}
