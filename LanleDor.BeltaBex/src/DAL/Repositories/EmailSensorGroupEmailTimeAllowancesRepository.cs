/*
 * Stores weekly time windows for e-mail sensor groups, one row per window with a day number and
 * start and end times held as strings. Rows are addressed by their numeric ID. The group is given
 * by name and turned into its ID inside each insert and update. Select and SelectByGroupName share
 * one query prefix and the Read mapper, which rely on each other's column order.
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
    public class EmailSensorGroupEmailTimeAllowancesRepository
    {
        /// <summary>
        /// The prefix ends with a space so a WHERE clause can be appended directly. The inner join
        /// drops any allowance that has no matching group row.
        /// </summary>
        private const string SelectEmailSensorGroupEmailTimeAllowances = "SELECT t.EmailSensorGroupEmailTimeAllowanceID, o.Name, t.IsEnabled, t.DayOfWeek, t.StartTime, t.EndTime FROM EmailSensorGroupEmailTimeAllowances t JOIN EmailSensorGroups o ON o.EmailSensorGroupID = t.EmailSensorGroupID ";

        private static EmailSensorGroupEmailTimeAllowance Read(IDataRecord r)
        {
            // Indices 0 to 5 follow the column order of the select prefix. Start and end times
            // read as null when the stored value is not a string.
            return new EmailSensorGroupEmailTimeAllowance
            {
                EmailSensorGroupEmailTimeAllowanceID = Convert.ToInt32(r[0]),
                EmailSensorGroupName = (string)r[1],
                IsEnabled = Convert.ToBoolean(r[2]),
                DayOfWeek = Convert.ToInt32(r[3]),
                StartTime = r[4] as string,
                EndTime = r[5] as string
            };
        }

        public void Insert(EmailSensorGroupEmailTimeAllowance allowance)
        {
            // Because the insert selects from EmailSensorGroups by name, an unknown group name
            // inserts no row and raises nothing.
            DbHelper.Execute("INSERT INTO EmailSensorGroupEmailTimeAllowances (EmailSensorGroupID, IsEnabled, DayOfWeek, StartTime, EndTime) SELECT EmailSensorGroupID, @p1, @p2, @p3, @p4 FROM EmailSensorGroups WHERE Name = @p0",
                allowance.EmailSensorGroupName, allowance.IsEnabled, allowance.DayOfWeek, allowance.StartTime, allowance.EndTime);
        }

        /// <summary>
        /// The allowance, or null.
        /// </summary>
        public EmailSensorGroupEmailTimeAllowance Select(int id)
        {
            return DbHelper.Query(SelectEmailSensorGroupEmailTimeAllowances + "WHERE t.EmailSensorGroupEmailTimeAllowanceID = @p0", Read, id).SingleOrDefault();
        }

        public void Update(EmailSensorGroupEmailTimeAllowance allowance)
        {
            // The group is looked up again from @p1. An unknown name makes the subquery yield
            // NULL, and that NULL is written as the group ID.
            DbHelper.Execute("UPDATE EmailSensorGroupEmailTimeAllowances SET EmailSensorGroupID = (SELECT EmailSensorGroupID FROM EmailSensorGroups WHERE Name = @p1), IsEnabled = @p2, DayOfWeek = @p3, StartTime = @p4, EndTime = @p5 "
                + "WHERE EmailSensorGroupEmailTimeAllowanceID = @p0", allowance.EmailSensorGroupEmailTimeAllowanceID, allowance.EmailSensorGroupName, allowance.IsEnabled, allowance.DayOfWeek, allowance.StartTime, allowance.EndTime);
        }

        /// <summary>
        /// Returns the number of allowances deleted.
        /// </summary>
        public int Delete(int id)
        {
            return DbHelper.Execute("DELETE FROM EmailSensorGroupEmailTimeAllowances WHERE EmailSensorGroupEmailTimeAllowanceID = @p0", id);
        }

        public IEnumerable<EmailSensorGroupEmailTimeAllowance> SelectByGroupName(string emailSensorGroupName)
        {
            return DbHelper.Query(SelectEmailSensorGroupEmailTimeAllowances + "WHERE o.Name = @p0 ORDER BY t.EmailSensorGroupEmailTimeAllowanceID", Read, emailSensorGroupName);
        }
    }
}
