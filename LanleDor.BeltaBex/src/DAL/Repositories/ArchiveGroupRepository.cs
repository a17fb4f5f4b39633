using System.Collections.Generic;
using System.Linq;
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The archive groups, read with their sensors. Sensors join and leave a group through
    /// <see cref="ArchiveGroupSensorsRepository"/>.
    /// </summary>
    public class ArchiveGroupRepository
    {
        public List<ArchiveGroup> GetGroups()
        {
            return SensorGroupTable.Archive.GetNames().Select(GetGroup).ToList();
        }

        /// <summary>
        /// The group, or null.
        /// </summary>
        public ArchiveGroup GetGroup(string groupName)
        {
            if (!SensorGroupTable.Archive.Exists(groupName))
            {
                return null;
            }
            return new ArchiveGroup { GroupName = groupName, Sensors = SensorGroupTable.Archive.GetSensors(groupName) };
        }

        public void InsertGroup(ArchiveGroup group)
        {
            SensorGroupTable.Archive.Insert(group.GroupName);
        }

        /// <summary>
        /// A group holds nothing besides its name and its sensors, which are saved elsewhere, so
        /// there is nothing to write.
        /// </summary>
        public void UpdateGroup(ArchiveGroup group)
        {
        }

        public void RenameGroup(string oldName, string newName)
        {
            SensorGroupTable.Archive.Rename(oldName, newName);
        }

        public void DeleteGroup(string groupName)
        {
            SensorGroupTable.Archive.Delete(groupName);
        }
    }
}
