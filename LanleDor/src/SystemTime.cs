using System;

namespace LanleDor
{
    /// <summary>
    /// The clock the programs read the current time from.
    /// </summary>
    public static class SystemTime
    {
        public static DateTime Now
        {
            get { return DateTime.Now; }
        }
    }
}
