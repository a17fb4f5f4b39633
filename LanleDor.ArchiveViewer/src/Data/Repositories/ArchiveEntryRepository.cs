using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LanleDor.Diagnostics;
using LanleDor.IO;
using LanleDor.Core.Data;

namespace LanleDor.ArchiveViewer.Data.Repositories
{
    /// <summary>
    /// Provides formatting, creation, and persistence support for ArchiveEntry objects.
    /// </summary>
    public class ArchiveEntryRepository : IArchiveEntryRepository
    {
        /// <summary>
        /// Gets a list of archive entries from the specified archive file.
        /// </summary>
        /// <param name="archiveFilePath">Full path to an archive file.</param>
        /// <returns>a list of every archive entry contained in the specified archive file.</returns>
        public List<ArchiveEntry> GetEntries(string archiveFilePath)
        {
            List<ArchiveEntry> archiveEntries = new List<ArchiveEntry>();
            Encoding[] encodings = new Encoding[] { Encoding.Unicode, Encoding.ASCII };

            int currentEncodingIndex = 0;
            bool didReadEntries = false;

            /* 
             * The following assumption is made: the reliable encodings are Unicode and ASCII.
             * 
             * Broken archive files are viewable if the correct encoding is specified.
             * Encoding may be specified as either Unicode, or ASCII.
             * Therefore, a check has been implemented to specify encodings until an entry file is parsed successfully.
            */
            while (!didReadEntries && currentEncodingIndex < encodings.Length)
            {
                Encoding currentEncoding = encodings[currentEncodingIndex];

                // Each attempt reopens the file from the start; lines parsed under a rejected
                // encoding are dropped before the next encoding is tried.
                using (StreamReader reader = new StreamReader(archiveFilePath, currentEncoding))
                {
                    while (!reader.EndOfStream)
                    {
                        try
                        {
                            ArchiveEntry entry = new ArchiveEntry();

                            string rawText = ArchiveEntryHelper.Trim(Obfuscator.Unobfuscate(reader.ReadLine()));
                            // This is set before the fields are parsed, so a later parse failure
                            // on the same line still counts the file as read if that exception is
                            // not the one caught below.
                            didReadEntries = true;

                            entry.ArchiveFilePath = archiveFilePath;
                            // The polarity gives the sign of the level, so a negative polarity and
                            // 120 give -120.
                            entry.Energy = (DataStringParser.ParseEnergyPolarity(rawText) == EnergyPolarity.Negative ? -1 : 1) * DataStringParser.ParseEnergyLevel(rawText);
                            entry.Status = ArchiveEntryHelper.GetStatusString(rawText);
                            entry.AD = DataStringParser.ParseAd(rawText);
                            entry.DI = DataStringParser.ParseDi(rawText);
                            entry.FCC = DataStringParser.ParseFcc(rawText);
                            entry.LHL = DataStringParser.ParseLhl(rawText);
                            entry.Time = ArchiveEntryHelper.GetTime(rawText);
                            archiveEntries.Add(entry);
                        }

                        // FormatException will be thrown if the current encoding was not specified correctly
                        catch (FormatException exception) when (exception.Message.Equals("Invalid character in a Base-64 string."))
                        {
                            ErrorReporting.Report(exception);
                            // This resets the flag so the outer loop goes on to the next encoding
                            // instead of accepting a partly read file.
                            didReadEntries = false;
                            archiveEntries.Clear();
                            break;
                        }
                    }
                }

                currentEncodingIndex++;
            }

            // An empty file never sets the flag, so it fails here too, the same as a file where
            // neither encoding works.
            if (!didReadEntries)
            {
                throw new FormatException($"Unable to automatically determine encoding for the file '{archiveFilePath}'. Archive load has failed.");
            }

            return archiveEntries;
        }
    }
}
