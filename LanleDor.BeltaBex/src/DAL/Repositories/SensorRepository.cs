/*
 * Reads and writes the Sensors table. Columns and Read are the shared shape of a sensor: the
 * sensor queries in the group and option repositories select Columns under the alias s and map
 * rows with Read, so the two must change together. GetSensor adds the six kinds of e-mail options
 * from SensorEmailOptionsTable, while the other reads return bare sensors. Results are ordered by
 * SensorID, and the disable methods switch IsEnabled off in bulk.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The sensors, in the order they were added. The insert and update write the sensor row only;
    /// its e-mail options are saved through the option repositories.
    /// </summary>
    public class SensorRepository
    {
        /// <summary>
        /// The order fixes the indices Read uses, from 0 for UniqueID to 9 for
        /// UseLiveDataFolderForStormLogging, so a new column has to be added to both.
        /// </summary>
        internal const string Columns = "s.UniqueID, s.DisplayName, s.IsEnabled, s.IsPrimary, s.Latitude, s.Longitude, s.IsArchivingEnabled, "
            + "s.ArchiveThreshold, s.XmlFolderPath, s.UseLiveDataFolderForStormLogging";

        internal static Sensor Read(IDataRecord r)
        {
            // Text fields read as null unless the stored value is a string.
            return new Sensor
            {
                UniqueID = (string)r[0],
                DisplayName = r[1] as string,
                IsEnabled = Convert.ToBoolean(r[2]),
                IsPrimary = Convert.ToBoolean(r[3]),
                Latitude = Convert.ToDouble(r[4]),
                Longitude = Convert.ToDouble(r[5]),
                IsArchivingEnabled = Convert.ToBoolean(r[6]),
                ArchiveThreshold = r[7] as string,
                XmlFolderPath = r[8] as string,
                UseLiveDataFolderForStormLogging = Convert.ToBoolean(r[9])
            };
        }

        public List<Sensor> GetSensors()
        {
            return DbHelper.Query("SELECT " + Columns + " FROM Sensors s ORDER BY s.SensorID", Read);
        }

        /// <summary>
        /// The sensor with its six e-mail options, or null.
        /// </summary>
        public Sensor GetSensor(string uniqueID)
        {
            // Returns null for an unknown ID, and the option lookups are then skipped.
            // SingleOrDefault throws if two rows share the ID.
            Sensor sensor = DbHelper.Query("SELECT " + Columns + " FROM Sensors s WHERE s.UniqueID = @p0", Read, uniqueID).SingleOrDefault();
            if (sensor != null)
            {
                // Each kind reads one row and is null when none was saved. The first three kinds
                // carry messages and the last three do not.
                sensor.EmergencySensorEmailOptions = SensorEmailOptionsTable.Get<SensorEmailOptionsWithMessages>("Emergency", uniqueID);
                sensor.WarningSensorEmailOptions = SensorEmailOptionsTable.Get<SensorEmailOptionsWithMessages>("Warning", uniqueID);
                sensor.RedAlertSensorEmailOptions = SensorEmailOptionsTable.Get<SensorEmailOptionsWithMessages>("RedAlert", uniqueID);
                sensor.TestPassSensorEmailOptions = SensorEmailOptionsTable.Get<SensorEmailOptions>("TestPass", uniqueID);
                sensor.TestFailSensorEmailOptions = SensorEmailOptionsTable.Get<SensorEmailOptions>("TestFail", uniqueID);
                sensor.DataOldSensorEmailOptions = SensorEmailOptionsTable.Get<SensorEmailOptions>("DataOld", uniqueID);
            }
            return sensor;
        }

        public Sensor GetPrimarySensor()
        {
            // With several primary sensors the one added first is returned; with none the result
            // is null.
            return DbHelper.Query("SELECT " + Columns + " FROM Sensors s WHERE s.IsPrimary = 1 ORDER BY s.SensorID", Read).FirstOrDefault();
        }

        /// <summary>
        /// Throws when the unique ID is taken.
        /// </summary>
        public void InsertSensor(Sensor sensor)
        {
            DbHelper.Execute("INSERT INTO Sensors (UniqueID, DisplayName, IsEnabled, IsPrimary, Latitude, Longitude, IsArchivingEnabled, "
                + "ArchiveThreshold, XmlFolderPath, UseLiveDataFolderForStormLogging) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                sensor.UniqueID, sensor.DisplayName, sensor.IsEnabled, sensor.IsPrimary, sensor.Latitude, sensor.Longitude,
                sensor.IsArchivingEnabled, sensor.ArchiveThreshold, sensor.XmlFolderPath, sensor.UseLiveDataFolderForStormLogging);
        }

        public void UpdateSensor(Sensor sensor)
        {
            // UniqueID in @p0 is the key and cannot be changed here.
            DbHelper.Execute("UPDATE Sensors SET DisplayName = @p1, IsEnabled = @p2, IsPrimary = @p3, Latitude = @p4, Longitude = @p5, "
                + "IsArchivingEnabled = @p6, ArchiveThreshold = @p7, XmlFolderPath = @p8, UseLiveDataFolderForStormLogging = @p9 WHERE UniqueID = @p0",
                sensor.UniqueID, sensor.DisplayName, sensor.IsEnabled, sensor.IsPrimary, sensor.Latitude, sensor.Longitude,
                sensor.IsArchivingEnabled, sensor.ArchiveThreshold, sensor.XmlFolderPath, sensor.UseLiveDataFolderForStormLogging);
        }

        /// <summary>
        /// Deletes the sensor with its e-mail options, time allowances and group memberships.
        /// </summary>
        public void DeleteSensor(string uniqueID)
        {
            DbHelper.Execute("DELETE FROM Sensors WHERE UniqueID = @p0", uniqueID);
        }

        public void DisableAllBut(string uniqueID)
        {
            // The named sensor's flag stays as it was; this method does not enable it.
            DbHelper.Execute("UPDATE Sensors SET IsEnabled = 0 WHERE UniqueID <> @p0", uniqueID);
        }

        /// <summary>
        /// Disables every sensor but the first one added.
        /// </summary>
        public void DisableAllButFirst()
        {
            // On an empty table MIN is NULL, SensorID <> NULL is never true, and no row changes.
            DbHelper.Execute("UPDATE Sensors SET IsEnabled = 0 WHERE SensorID <> (SELECT MIN(SensorID) FROM Sensors)");
        }
    }
}
