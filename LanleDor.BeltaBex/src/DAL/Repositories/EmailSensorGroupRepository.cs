/*
 * Manages e-mail sensor groups. Their names and members live in the tables behind
 * SensorGroupTable.EmailSensor, and their one set of e-mail options lives in
 * EmailSensorGroupEmailOptions. GetGroups lists the names and builds each group with GetGroup,
 * which returns null for an unknown name and otherwise loads the members and the options.
 * SaveOptions reuses the name-to-ID subqueries of SensorEmailOptionsTable, so its parameter
 * positions must match theirs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The groups of sensors whose alerts are e-mailed together, read with their sensors and their
    /// e-mail options.
    /// </summary>
    public class EmailSensorGroupRepository
    {
        public List<EmailSensorGroup> GetGroups()
        {
            // Each group costs an existence check, a member query and an options query.
            return SensorGroupTable.EmailSensor.GetNames().Select(GetGroup).ToList();
        }

        /// <summary>
        /// The group, or null.
        /// </summary>
        public EmailSensorGroup GetGroup(string name)
        {
            if (!SensorGroupTable.EmailSensor.Exists(name))
            {
                return null;
            }
            return new EmailSensorGroup
            {
                Name = name,
                Sensors = SensorGroupTable.EmailSensor.GetSensors(name),
                EmailOptions = DbHelper.Query("SELECT o.IsEnabled, a.GroupName, m1.MessageName, m2.MessageName FROM EmailSensorGroupEmailOptions o "
                    + "JOIN EmailSensorGroups g ON g.EmailSensorGroupID = o.EmailSensorGroupID LEFT JOIN EmailAddressGroups a ON a.EmailAddressGroupID = o.EmailAddressGroupID "
                    + "LEFT JOIN EmailMessages m1 ON m1.EmailMessageID = o.OnAlertEmailMessageID LEFT JOIN EmailMessages m2 ON m2.EmailMessageID = o.OffAlertEmailMessageID "
                    + "WHERE g.Name = @p0", r => new EmailSensorGroupEmailOptions
                    {
                        EmailSensorGroupName = name,
                        IsEnabled = Convert.ToBoolean(r[0]),
                        EmailAddressGroupName = r[1] as string,
                        OnAlertEmailMessageName = r[2] as string,
                        OffAlertEmailMessageName = r[3] as string
                    }, name).SingleOrDefault()
            };
        }

        public void InsertGroup(EmailSensorGroup group)
        {
            SensorGroupTable.EmailSensor.Insert(group.Name);
        }

        public void RenameGroup(string oldName, string newName)
        {
            SensorGroupTable.EmailSensor.Rename(oldName, newName);
        }

        /// <summary>
        /// Deletes the group with its memberships, e-mail options and time allowances.
        /// </summary>
        public void DeleteGroup(string name)
        {
            SensorGroupTable.EmailSensor.Delete(name);
        }

        /// <summary>
        /// Saves the group's e-mail options, replacing any saved before.
        /// </summary>
        public void SaveOptions(EmailSensorGroupEmailOptions options)
        {
            // The null fills @p1 so that the enabled flag lands on @p2 and the group and message
            // names on @p3 to @p5. Those are the positions where GroupByName, OnMessageByName and
            // OffMessageByName look for them.
            DbHelper.Execute("INSERT OR REPLACE INTO EmailSensorGroupEmailOptions (EmailSensorGroupID, IsEnabled, EmailAddressGroupID, OnAlertEmailMessageID, OffAlertEmailMessageID) "
                + "SELECT EmailSensorGroupID, @p2, " + SensorEmailOptionsTable.GroupByName + ", " + SensorEmailOptionsTable.OnMessageByName + ", "
                + SensorEmailOptionsTable.OffMessageByName + " FROM EmailSensorGroups WHERE Name = @p0",
                options.EmailSensorGroupName, null, options.IsEnabled, options.EmailAddressGroupName, options.OnAlertEmailMessageName, options.OffAlertEmailMessageName);
        }
    }
}
