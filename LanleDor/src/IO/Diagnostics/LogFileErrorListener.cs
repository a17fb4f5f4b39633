using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanleDor.Diagnostics;

namespace LanleDor.IO.Diagnostics
{
    /// <summary>
    /// Appends each reported error, with the time it was logged, to a log file.
    /// </summary>
    public class LogFileErrorListener : IErrorListener
    {
        private readonly string path;

        /// <summary>
        /// The programs name the file with backslashes; they become this platform's separator.
        /// </summary>
        public LogFileErrorListener(string path)
        {
            this.path = path.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// The log files (*.log) in a folder.
        /// </summary>
        public static List<FileInfo> GetAvailableLogFiles(string folder)
        {
            return new DirectoryInfo(folder).GetFiles("*.log").ToList();
        }

        public void Log(Exception exception)
        {
            // ErrorReporting calls the listeners one at a time.
            Directory.CreateDirectory(Path.GetDirectoryName(this.path));
            File.AppendAllText(this.path, string.Format("{0:u}{1}{2}{1}{1}", DateTime.Now, System.Environment.NewLine, exception));
        }
    }
}
