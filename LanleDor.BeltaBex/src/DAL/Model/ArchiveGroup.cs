/*
 * Names an archive group and holds its sensors; the constructor starts the list empty rather than
 * null.
 */
using System.Collections.Generic;

namespace LanleDor.BeltaBex.DAL.Model
{
    public class ArchiveGroup
    {
        public ArchiveGroup()
        {
            Sensors = new List<Sensor>();
        }

        public string GroupName { get; set; }
        public List<Sensor> Sensors { get; set; }
    }
}
