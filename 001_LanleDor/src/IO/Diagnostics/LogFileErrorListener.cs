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

        public LogFileErrorListener(string path)
        {
            this.path = path;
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
            lock (this.path)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(this.path));
                File.AppendAllText(this.path, string.Format("{0:u}{1}{2}{1}{1}", DateTime.Now, System.Environment.NewLine, exception));
            }
        }
    }
}
