using System;

namespace LanleDor.Collections
{
    /// <summary>
    /// Tests and limits values against an inclusive range from minimum to maximum.
    /// </summary>
    public static class Range
    {
        public static bool ContainsValue<T>(T minimum, T maximum, T value) where T : IComparable<T>
        {
            return value.CompareTo(minimum) >= 0 && value.CompareTo(maximum) <= 0;
        }

        /// <summary>
        /// Returns the value, or the nearer bound when the value lies outside the range.
        /// </summary>
        public static T Coerce<T>(T minimum, T maximum, T value) where T : IComparable<T>
        {
            if (value.CompareTo(minimum) < 0)
            {
                return minimum;
            }

            return value.CompareTo(maximum) > 0 ? maximum : value;
        }
    }
}
