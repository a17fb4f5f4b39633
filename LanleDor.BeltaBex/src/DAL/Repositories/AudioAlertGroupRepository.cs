using System.Collections.Generic;
using System.Linq;
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The audio alert groups, read with their sensors. Sensors join and leave a group through
    /// <see cref="AudioAlertGroupSensorsRepository"/>.
    /// </summary>
    public class AudioAlertGroupRepository
    {
        public List<AudioAlertGroup> GetGroups()
        {
            return SensorGroupTable.AudioAlert.GetNames().Select(GetGroup).ToList();
        }

        /// <summary>
        /// The group, or null.
        /// </summary>
        public AudioAlertGroup GetGroup(string groupName)
        {
            if (!SensorGroupTable.AudioAlert.Exists(groupName))
            {
                return null;
            }
            return new AudioAlertGroup { GroupName = groupName, Sensors = SensorGroupTable.AudioAlert.GetSensors(groupName) };
        }

        public void InsertGroup(AudioAlertGroup group)
        {
            SensorGroupTable.AudioAlert.Insert(group.GroupName);
        }

        /// <summary>
        /// A group holds nothing besides its name and its sensors, which are saved elsewhere, so
        /// there is nothing to write.
        /// </summary>
        public void UpdateGroup(AudioAlertGroup group)
        {
        }

        public void RenameGroup(string oldName, string newName)
        {
            SensorGroupTable.AudioAlert.Rename(oldName, newName);
        }

        public void DeleteGroup(string groupName)
        {
            SensorGroupTable.AudioAlert.Delete(groupName);
        }
    }
}
