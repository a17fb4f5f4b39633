/*
 * Adds, removes and lists the members of archive groups by handing each call to the shared archive
 * instance of SensorGroupTable, which builds the SQL. A group is found by its name and a sensor by
 * its unique ID.
 */
using System.Collections.Generic;
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// Which sensors belong to which group.
    /// </summary>
    public class ArchiveGroupSensorsRepository
    {
        public void AddSensorToGroup(string uniqueID, string groupName)
        {
            SensorGroupTable.Archive.AddSensor(uniqueID, groupName);
        }

        public void RemoveSensorFromGroup(string uniqueID, string groupName)
        {
            SensorGroupTable.Archive.RemoveSensor(uniqueID, groupName);
        }

        public List<Sensor> GetSensorsInGroup(string groupName)
        {
            return SensorGroupTable.Archive.GetSensors(groupName);
        }
    }
}
