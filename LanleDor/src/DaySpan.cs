using System;

namespace LanleDor
{
    /// <summary>
    /// A span of time within one day of the week, such as Monday from 08:00 to 17:00.
    /// </summary>
    public class DaySpan
    {
        public DaySpan(DayOfWeek day, TimeSpan start, TimeSpan end)
        {
            Day = day;
            Start = start;
            End = end;
        }

        public DayOfWeek Day { get; private set; }

        public TimeSpan Start { get; private set; }

        public TimeSpan End { get; private set; }

        /// <summary>
        /// Whether the time falls on this span's day between its start and its end.
        /// </summary>
        public bool Contains(DateTime time)
        {
            return time.DayOfWeek == Day && time.TimeOfDay >= Start && time.TimeOfDay <= End;
        }
    }
}
