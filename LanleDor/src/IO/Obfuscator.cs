using System;
using System.Text;

namespace LanleDor.IO
{
    /// <summary>
    /// The encoding of the settings file and of the archive lines: Base-64 of the UTF-16 text.
    /// Reading text that is not Base-64 throws the <see cref="FormatException"/> that readers catch
    /// to try another encoding of the file.
    /// </summary>
    public static class Obfuscator
    {
        public static string Obfuscate(string value)
        {
            return Convert.ToBase64String(Encoding.Unicode.GetBytes(value));
        }

        public static string Unobfuscate(string value)
        {
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(value);
            }
            catch (FormatException ex)
            {
                // Runtimes word this error differently; readers match the .NET Framework's words.
                throw new FormatException("Invalid character in a Base-64 string.", ex);
            }
            return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
        }
    }
}
