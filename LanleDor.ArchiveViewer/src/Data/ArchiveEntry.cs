/*
 * Represents one parsed archive record and offers static helpers that pull fields out of a raw
 * archive line by fixed character position. ArchiveEntry holds the status text, numeric readings,
 * an optional time of day and the path of its archive file; the ArchiveFile object is loaded
 * through a repository on first access and then cached. ArchiveEntryHelper maps the status code
 * character to display text, parses the time from the tail of the line and ranks status texts by
 * threat priority.
 */
namespace LanleDor.ArchiveViewer.Data
{
    using System;
    using LanleDor.ArchiveViewer.Data.Repositories;

    public class ArchiveEntry
    {
        public String Status
        {
            get;
            set;
        }

        public Int32 AD
        {
            get;
            set;
        }

        public Double DI
        {
            get;
            set;
        }

        public Int32 FCC
        {
            get;
            set;
        }

        public Int32 LHL
        {
            get;
            set;
        }

        public Int32 Energy
        {
            get;
            set;
        }

        public TimeSpan? Time
        {
            get;
            set;
        }

        public String ArchiveFilePath
        {
            get;
            set;
        }

        /// <summary>
        /// On first access a new repository loads the file named by ArchiveFilePath, and the result
        /// is cached. If GetFile returns null, the field stays null and the next access loads
        /// again.
        /// </summary>
        public ArchiveFile ArchiveFile
        {
            get
            {
                if (this.archiveFile == null)
                {
                    ArchiveFileRepository archiveFileRepository = new ArchiveFileRepository();
                    this.archiveFile = archiveFileRepository.GetFile(this.ArchiveFilePath);
                }

                return this.archiveFile;
            }
        }
        
        private ArchiveFile archiveFile;
    }

    public static class ArchiveEntryHelper
    {
        /// <summary>
        /// Only the four threat texts rank, from "All Clear" = 1 up to "Red Alert" = 4. Every other
        /// status, such as "No Test", "Testing" or any "Test Failed - …" text, gets 0.
        /// </summary>
        public static Int32 GetStatusPriority(String status)
        {
            if (ThreatPriorityDictionary.ContainsKey(status))
            {
                return ThreatPriorityDictionary[status];
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Only trailing carriage returns and line feeds are stripped, in any mix. Leading
        /// characters are untouched, so the fixed positions read by GetStatusString and GetTime
        /// still line up.
        /// </summary>
        public static String Trim(String archiveString)
        {
            // Trim, throw out newline characters.
            return archiveString.TrimEnd(new Char[] { '\r', '\n' });
        }

        /// <summary>
        /// The status is the single code character at index 20, so a line shorter than 21
        /// characters throws IndexOutOfRangeException. Matching is case-sensitive, so lowercase 'a'
        /// to 'f' give "Unknown". Codes C to F keep the code letter in the text; for example 'D'
        /// gives "Test Failed - D".
        /// </summary>
        public static String GetStatusString(String archiveString)
        {
            switch (archiveString[20])
            {
                case '0':
                    {
                        return "No Test";
                    }
                case '1':
                    {
                        return "All Clear";
                    }
                case '2':
                    {
                        return "Caution";
                    }
                case '4':
                    {
                        return "Warning";
                    }
                case '8':
                    {
                        return "Red Alert";
                    }
                case 'A':
                    {
                        return "Testing";
                    }
                case 'B':
                    {
                        return "Test Passed";
                    }
                case 'C':
                case 'D':
                case 'E':
                case 'F':
                    {
                        return String.Format("Test Failed - {0}", archiveString[20]);
                    }
                default:
                    {
                        return "Unknown";
                    }
            }
        }

        /// <summary>
        /// The whole rest of the line from index 37 must match one format exactly, with invariant
        /// culture. "14:05:30" and "02:05:30 PM" both give 14:05:30, while any extra trailing text
        /// makes the parse fail and returns null. A line of exactly 37 characters yields an empty
        /// string and so null, and a shorter line makes Substring throw. The date part of the
        /// parsed value is dropped.
        /// </summary>
        public static TimeSpan? GetTime(String archiveString)
        {
            DateTime dateTime;
            String dateTimeString = archiveString.Substring(37);
            String[] formats = { "HH:mm:ss", "hh:mm:ss tt" };

            if (DateTime.TryParseExact(dateTimeString, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTime))
            {
                return dateTime.TimeOfDay;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The keys must match the texts GetStatusString returns; lookups use the default
        /// case-sensitive string comparison.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<String, Int32> ThreatPriorityDictionary = new System.Collections.Generic.Dictionary<String, Int32>
        {
            { "All Clear", 1 },
            { "Caution", 2 },
            { "Warning", 3 },
            { "Red Alert", 4 }
        };
    }
}
