/*
 * Reads, creates, renames and deletes named e-mail address groups. GetGroups lists the names and
 * calls GetGroup for each one. GetGroup checks that the name exists, then loads the member
 * addresses through EmailAddressGroupAddressesRepository. DeleteGroup first runs the two
 * dependency queries and refuses while the e-mail options of any sensor or e-mail sensor group
 * still point at the group.
 */
using System.Collections.Generic;
using System.Linq;
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The named groups of e-mail addresses, read with their addresses. Addresses join and leave a
    /// group through <see cref="EmailAddressGroupAddressesRepository"/>.
    /// </summary>
    public class EmailAddressGroupRepository
    {
        public List<EmailAddressGroup> GetGroups()
        {
            // Each name costs two more queries, a count and an address list, so N groups take 2N+1
            // queries.
            return DbHelper.Query("SELECT GroupName FROM EmailAddressGroups ORDER BY GroupName", r => (string)r[0]).Select(GetGroup).ToList();
        }

        /// <summary>
        /// The group, or null.
        /// </summary>
        public EmailAddressGroup GetGroup(string groupName)
        {
            // The unboxing cast expects the count as a 64-bit integer. A zero count returns null
            // before the address query runs.
            if ((long)DbHelper.Scalar("SELECT COUNT(*) FROM EmailAddressGroups WHERE GroupName = @p0", groupName) == 0)
            {
                return null;
            }
            return new EmailAddressGroup { GroupName = groupName, EmailAddresses = new EmailAddressGroupAddressesRepository().GetAddressesInGroup(groupName) };
        }

        public void InsertGroup(EmailAddressGroup group)
        {
            DbHelper.Execute("INSERT INTO EmailAddressGroups (GroupName) VALUES (@p0)", group.GroupName);
        }

        public void RenameGroup(string oldName, string newName)
        {
            DbHelper.Rename("EmailAddressGroups", "GroupName", oldName, newName, "e-mail address group");
        }

        /// <summary>
        /// Deletes the group and its memberships; throws <see cref="EmailOptionDependencyException"/>
        /// while e-mail options of a sensor or a sensor group send to it.
        /// </summary>
        public void DeleteGroup(string groupName)
        {
            // Both dependency lists are read first, and an entry in either one stops the method
            // before the delete statement runs.
            if (GetDependentSensors(groupName).Any() || GetDependentSensorGroups(groupName).Any())
            {
                throw new EmailOptionDependencyException(string.Format("E-mail options still send to the group '{0}'.", groupName));
            }
            DbHelper.Execute("DELETE FROM EmailAddressGroups WHERE GroupName = @p0", groupName);
        }

        internal List<Sensor> GetDependentSensors(string groupName)
        {
            // DISTINCT folds a sensor into one row when several of its option kinds, for example
            // Emergency and Warning, send to this group.
            return DbHelper.Query("SELECT DISTINCT " + SensorRepository.Columns + " FROM Sensors s JOIN SensorEmailOptions o ON o.SensorID = s.SensorID "
                + "JOIN EmailAddressGroups g ON g.EmailAddressGroupID = o.EmailAddressGroupID WHERE g.GroupName = @p0", SensorRepository.Read, groupName);
        }

        internal List<EmailSensorGroup> GetDependentSensorGroups(string groupName)
        {
            return DbHelper.Query("SELECT e.Name FROM EmailSensorGroups e JOIN EmailSensorGroupEmailOptions o ON o.EmailSensorGroupID = e.EmailSensorGroupID "
                + "JOIN EmailAddressGroups g ON g.EmailAddressGroupID = o.EmailAddressGroupID WHERE g.GroupName = @p0",
                r => new EmailSensorGroup { Name = (string)r[0] }, groupName);
        }
    }
}
