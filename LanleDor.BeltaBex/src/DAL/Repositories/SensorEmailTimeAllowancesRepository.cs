/*
 * Stores weekly e-mail time windows for single sensors, keyed by sensor unique ID instead of a
 * group name. Each insert and update resolves the sensor to its SensorID inside the SQL. Reads
 * share one select prefix, and Read relies on its column order. SelectByUniqueID returns a
 * sensor's windows sorted by window ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The times in which e-mails may be sent, by ID.
    /// </summary>
    public class SensorEmailTimeAllowancesRepository
    {
        /// <summary>
        /// The trailing space lets a WHERE clause follow directly. The inner join on Sensors
        /// returns only windows whose sensor row exists.
        /// </summary>
        private const string SelectSensorEmailTimeAllowances = "SELECT t.SensorEmailTimeAllowanceID, o.UniqueID, t.IsEnabled, t.DayOfWeek, t.StartTime, t.EndTime FROM SensorEmailTimeAllowances t JOIN Sensors o ON o.SensorID = t.SensorID ";

        private static SensorEmailTimeAllowance Read(IDataRecord r)
        {
            return new SensorEmailTimeAllowance
            {
                SensorEmailTimeAllowanceID = Convert.ToInt32(r[0]),
                SensorUniqueID = (string)r[1],
                IsEnabled = Convert.ToBoolean(r[2]),
                DayOfWeek = Convert.ToInt32(r[3]),
                StartTime = r[4] as string,
                EndTime = r[5] as string
            };
        }

        public void Insert(SensorEmailTimeAllowance allowance)
        {
            // For an unknown unique ID the select finds no sensor, and nothing is inserted.
            DbHelper.Execute("INSERT INTO SensorEmailTimeAllowances (SensorID, IsEnabled, DayOfWeek, StartTime, EndTime) SELECT SensorID, @p1, @p2, @p3, @p4 FROM Sensors WHERE UniqueID = @p0",
                allowance.SensorUniqueID, allowance.IsEnabled, allowance.DayOfWeek, allowance.StartTime, allowance.EndTime);
        }

        /// <summary>
        /// The allowance, or null.
        /// </summary>
        public SensorEmailTimeAllowance Select(int id)
        {
            // Returns null when no window has the ID; SingleOrDefault throws if more than one
            // does.
            return DbHelper.Query(SelectSensorEmailTimeAllowances + "WHERE t.SensorEmailTimeAllowanceID = @p0", Read, id).SingleOrDefault();
        }

        public void Update(SensorEmailTimeAllowance allowance)
        {
            // The window can move to another sensor because @p1 is looked up again. An unknown
            // unique ID makes the subquery write NULL as the sensor ID.
            DbHelper.Execute("UPDATE SensorEmailTimeAllowances SET SensorID = (SELECT SensorID FROM Sensors WHERE UniqueID = @p1), IsEnabled = @p2, DayOfWeek = @p3, StartTime = @p4, EndTime = @p5 "
                + "WHERE SensorEmailTimeAllowanceID = @p0", allowance.SensorEmailTimeAllowanceID, allowance.SensorUniqueID, allowance.IsEnabled, allowance.DayOfWeek, allowance.StartTime, allowance.EndTime);
        }

        /// <summary>
        /// Returns the number of allowances deleted.
        /// </summary>
        public int Delete(int id)
        {
            // The count comes straight from DbHelper.Execute, and zero means no window had the ID.
            return DbHelper.Execute("DELETE FROM SensorEmailTimeAllowances WHERE SensorEmailTimeAllowanceID = @p0", id);
        }

        public IEnumerable<SensorEmailTimeAllowance> SelectByUniqueID(string sensorUniqueID)
        {
            return DbHelper.Query(SelectSensorEmailTimeAllowances + "WHERE o.UniqueID = @p0 ORDER BY t.SensorEmailTimeAllowanceID", Read, sensorUniqueID);
        }
    }
}
