/*
 * Holds one instance per kind of sensor group. Each instance carries the names of its group table,
 * ID column, name column and membership table, and all group SQL is built by splicing those names
 * in. The constructor is private, so the spliced names only ever come from the three fixed
 * instances, while group and sensor values always go in as parameters. The repositories share
 * these instances, so a change here affects archive, audio alert and e-mail sensor groups at once.
 */
using System.Collections.Generic;
using System.Linq;
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The SQL shared by the named groups of sensors (archive, audio alert and e-mail sensor groups):
    /// a table of names and a table of memberships.
    /// </summary>
    internal sealed class SensorGroupTable
    {
        internal static readonly SensorGroupTable Archive = new SensorGroupTable("ArchiveGroups", "ArchiveGroupID", "GroupName", "ArchiveGroupSensors", "archive group");
        internal static readonly SensorGroupTable AudioAlert = new SensorGroupTable("AudioAlertGroups", "AudioAlertGroupID", "GroupName", "AudioAlertGroupSensors", "audio alert group");
        /// <summary>
        /// The e-mail sensor groups call their column Name rather than GroupName, which is why the
        /// name column is a field.
        /// </summary>
        internal static readonly SensorGroupTable EmailSensor = new SensorGroupTable("EmailSensorGroups", "EmailSensorGroupID", "Name", "EmailSensorGroupSensors", "e-mail sensor group");

        private readonly string table, idColumn, nameColumn, membersTable, description;

        private SensorGroupTable(string table, string idColumn, string nameColumn, string membersTable, string description)
        {
            this.table = table;
            this.idColumn = idColumn;
            this.nameColumn = nameColumn;
            this.membersTable = membersTable;
            this.description = description;
        }

        internal List<string> GetNames()
        {
            return DbHelper.Query("SELECT " + nameColumn + " FROM " + table + " ORDER BY " + nameColumn, r => (string)r[0]);
        }

        internal bool Exists(string name)
        {
            // The unboxing cast expects COUNT(*) as a 64-bit integer.
            return (long)DbHelper.Scalar("SELECT COUNT(*) FROM " + table + " WHERE " + nameColumn + " = @p0", name) > 0;
        }

        internal void Insert(string name)
        {
            DbHelper.Execute("INSERT INTO " + table + " (" + nameColumn + ") VALUES (@p0)", name);
        }

        internal void Rename(string oldName, string newName)
        {
            DbHelper.Rename(table, nameColumn, oldName, newName, description);
        }

        /// <summary>
        /// Deletes the group; its memberships go with it.
        /// </summary>
        internal void Delete(string name)
        {
            DbHelper.Execute("DELETE FROM " + table + " WHERE " + nameColumn + " = @p0", name);
        }

        internal List<Sensor> GetSensors(string name)
        {
            // This uses SensorRepository.Columns, so Sensors must be aliased s. Members come back
            // in SensorID order.
            return DbHelper.Query("SELECT " + SensorRepository.Columns + " FROM Sensors s JOIN " + membersTable + " m ON m.SensorID = s.SensorID JOIN "
                + table + " g ON g." + idColumn + " = m." + idColumn + " WHERE g." + nameColumn + " = @p0 ORDER BY s.SensorID", SensorRepository.Read, name);
        }

        internal void AddSensor(string uniqueID, string name)
        {
            // The comma join yields a row only when both the group and the sensor exist, so an
            // unknown name or unique ID adds nothing. The unique ID is @p0 and the group name is
            // @p1.
            DbHelper.Execute("INSERT INTO " + membersTable + " (" + idColumn + ", SensorID) SELECT g." + idColumn + ", s.SensorID FROM "
                + table + " g, Sensors s WHERE g." + nameColumn + " = @p1 AND s.UniqueID = @p0", uniqueID, name);
        }

        internal void RemoveSensor(string uniqueID, string name)
        {
            // Each subquery resolves one side. If either is unknown it yields NULL, and the delete
            // matches no row.
            DbHelper.Execute("DELETE FROM " + membersTable + " WHERE " + idColumn + " = (SELECT " + idColumn + " FROM " + table + " WHERE "
                + nameColumn + " = @p1) AND SensorID = (SELECT SensorID FROM Sensors WHERE UniqueID = @p0)", uniqueID, name);
        }
    }
}
