using System;
using System.Globalization;
using System.IO;
using System.Text;
using LanleDor.Diagnostics;
using LanleDor.IO;

namespace LanleDor.ArchiveViewer.Data.Repositories
{
    /// <summary>
    /// Provides formatting, creation, and persistence support for ArchiveFile objects.
    /// </summary>
    public class ArchiveFileRepository : IArchiveFileRepository
    {
        /// <summary>
        /// Gets an archive file based on the specified file path.
        /// </summary>
        /// <param name="filePath">Full path to an archive file.</param>
        /// <remarks>This function can throw exceptions related to I/O operations.</remarks>
        /// <returns>an ArchiveFile entry associated with the specified file.</returns>
        public ArchiveFile GetFile(string filePath)
        {
            ArchiveFile archiveFile = new ArchiveFile();
            archiveFile.FilePath = filePath;
            archiveFile.StartDate = this.GetStartDate(filePath);
            archiveFile.EndDate = this.GetEndDate(filePath, archiveFile.StartDate);
            return archiveFile;
        }

        /// <summary>
        /// Gets start date based on file name.
        /// </summary>
        /// <param name="filePath">Full path to an archive file.</param>
        /// <returns>start date.</returns>
        private DateTime? GetStartDate(string filePath)
        {
            // Any failure in reading the name gives null rather than an exception, and null start
            // dates make GetEndDate skip its file read.
            DateTime? result;
            try
            {
                string fileName = Path.GetFileNameWithoutExtension(filePath);
                // The date follows the first underscore. Its own inner underscore is matched by
                // the format, as in "log_03.14.2021_09.05.07 PM".
                int startDateIndex = fileName.IndexOf('_');
                if (startDateIndex > -1)
                {
                    string startDate = fileName.Substring(startDateIndex + 1);
                    // Exactly 22 characters are parsed, so any text after the time is ignored. The
                    // 12-hour "hh" with "tt" requires the AM/PM marker.
                    if (startDate.Length < 22
                        || !DateTime.TryParseExact(startDate.Substring(0, 22), "MM.dd.yyyy_hh.mm.ss tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDate))
                    {
                        result = null;
                    }
                    else
                    {
                        result = parsedDate;
                    }
                }
                else
                {
                    result = null;
                }
            }
            catch (Exception exception)
            {
                ErrorReporting.Report(exception);
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Gets end date.
        /// </summary>
        /// <param name="filePath">Full path to an archive file.</param>
        /// <param name="startDate">Start date.</param>
        /// <remarks>This function can throw exceptions related to I/O operations.</remarks>
        /// <returns>end date.</returns>
        private DateTime? GetEndDate(string filePath, DateTime? startDate)
        {
            if (startDate.HasValue)
            {
                try
                {
                    // The encodings are tried in the entry reader's order, so an ASCII file whose
                    // line fails under Unicode is read again as ASCII.
                    foreach (Encoding encoding in new Encoding[] { Encoding.Unicode, Encoding.ASCII })
                    {
                        try
                        {
                            using (StreamReader reader = new StreamReader(filePath, encoding))
                            {
                                string lastLine = string.Empty;
                                while (!reader.EndOfStream)
                                {
                                    lastLine = reader.ReadLine();
                                }
                                // A trailing empty line becomes lastLine, so an end date is found only
                                // when the final line holds text.
                                if (!string.IsNullOrEmpty(lastLine))
                                {
                                    TimeSpan? time = ArchiveEntryHelper.GetTime(ArchiveEntryHelper.Trim(Obfuscator.Unobfuscate(lastLine)));
                                    if (time.HasValue)
                                    {
                                        // The date part comes from the start date; a log running past
                                        // midnight ends on the next day.
                                        DateTime endDate = new DateTime(startDate.Value.Year, startDate.Value.Month, startDate.Value.Day, time.Value.Hours, time.Value.Minutes, time.Value.Seconds);
                                        return endDate < startDate.Value ? endDate.AddDays(1) : endDate;
                                    }
                                }
                            }
                            break;
                        }
                        catch (FormatException) when (encoding == Encoding.Unicode)
                        {
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    ErrorReporting.Report(exception);
                }
            }
            return default(DateTime?);
        }
    }
}
