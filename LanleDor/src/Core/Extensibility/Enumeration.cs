using System;

namespace LanleDor.Core.Extensibility
{
    /// <summary>
    /// This class contains a number of extension methods used for working
    /// with <see cref="T:System.Enum"/> types.
    /// </summary>
    public static class Enumeration
    {
        /// <summary>
        /// Attempts to parse the supplied value into the specified type.
        /// A boolean value is returned indicating success or failure.
        /// </summary>
        /// <typeparam name="T">
        /// An <see cref="T:System.Enum"/> type.
        /// </typeparam>
        /// <param name="value">
        /// The value to parse.
        /// </param>
        /// <param name="result">
        /// The resulting value to return.
        /// </param>
        public static bool TryParse<T>(string value, out T result)
        {
            try
            {
                // Enum.Parse is case-sensitive and also accepts numeric strings, even ones that
                // match no defined member. A T that is not an enum ends up in the catch.
                result = (T)Enum.Parse(typeof(T), value);
                return true;
            }
            catch
            {
                result = default(T);
                return false;
            }
        }

        /// <summary>
        /// Attempts to parse the supplied value into the specified type.
        /// The default value for the enumeration type is used if the
        /// value can not be parsed.
        /// </summary>
        /// <typeparam name="T">An <see cref="T:System.Enum"/> type.</typeparam>
        /// <param name="value">The value to parse.</param>
        /// <param name="defValue">The value to use in the event the value can not be parsed.</param>
        public static T TryParse<T>(string value, T defValue)
        {
            try
            {
                // Null, an empty value or an unknown name all return defValue.
                return (T)Enum.Parse(typeof(T), value);
            }
            catch
            {
                return defValue;
            }
        }
    }
}
