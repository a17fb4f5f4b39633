using System.IO;
using System.Text;

namespace LanleDor.IO
{
    /// <summary>
    /// Reads and writes files as UTF-16 (little-endian) text, written without a byte order mark,
    /// the form of the service's XML output files.
    /// </summary>
    public class UnicodeFileSystem : IFileSystem
    {
        public string Read(string path)
        {
            return File.ReadAllText(path, Encoding.Unicode);
        }

        public void Write(string content, string path)
        {
            File.WriteAllText(path, content, new UnicodeEncoding(false, false));
        }
    }
}
