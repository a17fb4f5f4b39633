using System;
using System.Collections.Generic;

namespace LanleDor.BeltaBex.Core.Media
{
    /// <summary>
    /// The hours (0 to 23) and the days of the week in which alert sounds may play.
    /// </summary>
    public class SoundTimeAllowance
    {
        public SoundTimeAllowance()
        {
            Days = new List<DayOfWeek>();
        }

        public int StartHour { get; set; }

        public int EndHour { get; set; }

        public ICollection<DayOfWeek> Days { get; private set; }
    }
}
