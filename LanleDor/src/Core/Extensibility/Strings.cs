using System.Text;

namespace LanleDor.Core.Extensibility
{
    /// <summary>
    /// This class contains a collection of methods used for manipulating strings.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Returns the value with every occurrence of the supplied text removed.
        /// </summary>
        public static string Remove(string value, string text)
        {
            return value.Replace(text, string.Empty);
        }

        /// <summary>
        /// Returns the value with the character at the supplied index replaced.
        /// </summary>
        public static string Replace(string value, char character, int index)
        {
            var builder = new StringBuilder(value);
            builder[index] = character;
            return builder.ToString();
        }
    } // End Class Strings
} // End Namespace LanleDor.Core.Extensibility
