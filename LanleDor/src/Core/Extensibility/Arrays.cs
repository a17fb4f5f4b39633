using System;

using System.Collections;
using System.Linq;
using System.Collections.Generic;

namespace LanleDor.Core.Extensibility
{
    /// <summary>
    /// This class contains a collection of extension methods used for
    /// manipulating arrays.
    /// </summary>
    public static class Arrays
    {
        /// <summary>
        /// Grows an existing array into a larger one.
        /// </summary>
        /// <param name="size">
        /// The new size of the array.
        /// </param>
        public static Array Grow(this Array array, int size)
        {
            // The result is always a byte[], whatever the element type of the input. Array.Copy
            // throws for a non-byte source.
            if (array.Length <= size)
            {
                byte[] data = new byte[size];
                Array.Copy(array, data, array.Length);
                return data;
            }
            else
            {
                throw new ArgumentException(string.Format(
                    "Unable to pad array. The length of the supplied array ({0})" +
                        " exceeds {1} bytes.", array.Length, size));
            }
        }

        /// <summary>
        /// This uses Equals on each element, so a null element throws NullReferenceException.
        /// </summary>
        public static bool HasItem(this Array array, object item)
        {
            lock (array)
            {
                foreach (var itm in array)
                {
                    if (itm.Equals(item))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Takes a list of strings and returns one with a delimiter inbetween.
        /// </summary>
        /// <typeparam name="T">The type of objects in the collection.</typeparam>
        /// <param name="source">The source for enumerating the strings.</param>
        /// <param name="separator">The delimiter to be used.</param>
        /// <returns>The collection of items using the specified delimiter.</returns>
        public static string ToDelimitedString<T>(this IEnumerable<T> source, string separator)
        {
            if (source == null)
            {
                throw new ArgumentException("Parameter source can not be null.");
            }

            if (string.IsNullOrEmpty(separator))
            {
                throw new ArgumentException("Parameter separator can not be null or empty.");
            }

            // Null items are dropped, so they leave no empty slot between separators.
            var items = source.Where(n => { return n != null; }).Select(n => { return n.ToString(); }).ToArray();

            return string.Join(separator, items);
        }

        /// <summary>
        /// Takes a list of strings and returns one with a delimiter inbetween.
        /// </summary>
        /// <param name="source">The source for enumerating the strings.</param>
        /// <param name="separator">The delimiter to be used.</param>
        /// <returns>The collection of items using the specified delimiter.</returns>
        public static string ToDelimitedString(this IEnumerable source, string separator)
        {
            if (source == null)
            {
                throw new ArgumentException("Parameter source can not be null.");
            }

            if (string.IsNullOrEmpty(separator))
            {
                throw new ArgumentException("Parameter separator can not be null or empty.");
            }

            // A non-generic sequence is boxed through Cast<object>; a null is skipped, as in the
            // generic overload.
            var items = source.Cast<object>().Where(n => { return n != null; }).Select(n => { return n.ToString(); }).ToArray();

            return string.Join(separator, items);
        }

        public static bool IsNullOrEmpty(Array value)
        {
            if (value == null)
            {
                return true;
            }

            return value.Length == 0;
        }
    }
}
