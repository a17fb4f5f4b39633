/*
 * Keeps the named e-mail messages, each with a custom-subject flag, an optional subject and a
 * body. Lookups read every message and filter in memory, and updates are keyed by the message
 * name. DeleteMessage first checks, through two queries that share the Uses join, that no sensor
 * options and no e-mail sensor group options name the message as their on-alert or off-alert
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The named e-mail messages.
    /// </summary>
    public class EmailMessageRepository
    {
        /// <summary>
        /// This is appended after an options table aliased o. It matches a message used as either
        /// the on-alert or the off-alert message of that option row.
        /// </summary>
        private const string Uses = " JOIN EmailMessages m ON m.EmailMessageID IN (o.OnAlertEmailMessageID, o.OffAlertEmailMessageID) WHERE m.MessageName = @p0";

        public List<EmailMessage> GetMessages()
        {
            // Subject and body are read with as string, so a database null becomes null.
            return DbHelper.Query("SELECT MessageName, UseCustomSubject, CustomSubject, MessageBody FROM EmailMessages ORDER BY MessageName", r => new EmailMessage
            {
                MessageName = (string)r[0],
                UseCustomSubject = Convert.ToBoolean(r[1]),
                CustomSubject = r[2] as string,
                MessageBody = r[3] as string
            });
        }

        /// <summary>
        /// The message, or null.
        /// </summary>
        public EmailMessage GetMessage(string messageName)
        {
            // Reads all messages and picks the match. SingleOrDefault returns null when no name
            // matches and throws if two messages share the name.
            return GetMessages().SingleOrDefault(m => m.MessageName == messageName);
        }

        public void InsertMessage(EmailMessage message)
        {
            DbHelper.Execute("INSERT INTO EmailMessages (MessageName, UseCustomSubject, CustomSubject, MessageBody) VALUES (@p0, @p1, @p2, @p3)",
                message.MessageName, message.UseCustomSubject, message.CustomSubject, message.MessageBody);
        }

        public void UpdateMessage(EmailMessage message)
        {
            // The name in @p0 is the key and stays unchanged here; renaming goes through
            // RenameMessage.
            DbHelper.Execute("UPDATE EmailMessages SET UseCustomSubject = @p1, CustomSubject = @p2, MessageBody = @p3 WHERE MessageName = @p0",
                message.MessageName, message.UseCustomSubject, message.CustomSubject, message.MessageBody);
        }

        public void RenameMessage(string oldName, string newName)
        {
            DbHelper.Rename("EmailMessages", "MessageName", oldName, newName, "e-mail message");
        }

        /// <summary>
        /// Deletes the message; throws <see cref="EmailOptionDependencyException"/> while e-mail
        /// options of a sensor or a sensor group send it.
        /// </summary>
        public void DeleteMessage(string messageName)
        {
            if (GetDependentSensors(messageName).Any() || GetDependentSensorGroups(messageName).Any())
            {
                throw new EmailOptionDependencyException(string.Format("E-mail options still send the message '{0}'.", messageName));
            }
            DbHelper.Execute("DELETE FROM EmailMessages WHERE MessageName = @p0", messageName);
        }

        internal List<Sensor> GetDependentSensors(string messageName)
        {
            // DISTINCT folds a sensor into one row when several of its option kinds send this
            // message.
            return DbHelper.Query("SELECT DISTINCT " + SensorRepository.Columns + " FROM Sensors s JOIN SensorEmailOptions o ON o.SensorID = s.SensorID" + Uses,
                SensorRepository.Read, messageName);
        }

        internal List<EmailSensorGroup> GetDependentSensorGroups(string messageName)
        {
            // DISTINCT likewise keeps each sensor group name only once.
            return DbHelper.Query("SELECT DISTINCT e.Name FROM EmailSensorGroups e JOIN EmailSensorGroupEmailOptions o ON o.EmailSensorGroupID = e.EmailSensorGroupID" + Uses,
                r => new EmailSensorGroup { Name = (string)r[0] }, messageName);
        }
    }
}
