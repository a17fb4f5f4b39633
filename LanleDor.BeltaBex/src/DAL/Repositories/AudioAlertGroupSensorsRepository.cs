/*
 * Adds, removes and lists the members of audio alert groups by passing each call to
 * SensorGroupTable.AudioAlert, which holds the table names. A group is found by its name and a
 * sensor by its unique ID.
 */
using System.Collections.Generic;
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// Which sensors belong to which group.
    /// </summary>
    public class AudioAlertGroupSensorsRepository
    {
        public void AddSensorToGroup(string uniqueID, string groupName)
        {
            SensorGroupTable.AudioAlert.AddSensor(uniqueID, groupName);
        }

        public void RemoveSensorFromGroup(string uniqueID, string groupName)
        {
            SensorGroupTable.AudioAlert.RemoveSensor(uniqueID, groupName);
        }

        public List<Sensor> GetSensorsInGroup(string groupName)
        {
            return SensorGroupTable.AudioAlert.GetSensors(groupName);
        }
    }
}
