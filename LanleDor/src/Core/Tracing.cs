/*
 * Appends each trace string as one UTF-16 line to trace.txt in the current working directory,
 * reopening the file on every call, and Delete removes that file.
 */
using System.IO;
using System.Text;

namespace LanleDor.Core
{
    public static class Tracing
    {
        private const string OUTPUT_PATH = "trace.txt";

        public static void Output(string trace)
        {
            // FileShare.None makes any other open of the file during a write fail with an
            // IOException.
            using (FileStream fs = new FileStream(OUTPUT_PATH, FileMode.Append, FileAccess.Write, FileShare.None))
            {
                using (StreamWriter sw = new StreamWriter(fs, Encoding.Unicode))
                {
                    sw.WriteLine(trace);
                }
            }
        }

        public static void Delete()
        {
            // File.Delete does not throw if the file is absent, so Delete may run before any
            // Output.
            File.Delete(OUTPUT_PATH);
        }
    }
}
