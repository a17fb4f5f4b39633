using System;

namespace LanleDor.Collections
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Whether any element of the array matches, as <see cref="Array.Exists{T}"/>.
        /// </summary>
        public static bool Exists<T>(this T[] array, Predicate<T> match)
        {
            return Array.Exists(array, match);
        }
    }
}
