/*
 * Writes encoded archive files into a fresh temporary folder and reads them back through the
 * archive repositories. It checks that the start and end dates combine the file name's date and
 * time with the entries' times, and that each line parses to the expected row values. It also
 * checks that an ASCII file is still read while plain text is refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using LanleDor.ArchiveViewer.Data;
using LanleDor.ArchiveViewer.Data.Repositories;
using LanleDor.IO;
using Xunit;

namespace LanleDor.Tests.ArchiveViewer
{
    public class ArchiveRepositoryTests
    {
        /// <summary>
        /// The name carries a date and the 12-hour start time 09.05.07 PM, which equals the first
        /// entry's 21:05:07.
        /// </summary>
        private const string Name = "TX1234_03.14.2021_09.05.07 PM.txt";

        // Decoded archive lines: a formalized data string, a space, then the time.
        private static readonly string[] Lines =
        {
            ";20078311376105001201020031TX123400. 21:05:07",
            ";201F470108610A010008020031TX123400. 09:12:44 PM",
            ";2000001100610000130D020031TX123400. 21:40:12"
        };

        /// <summary>
        /// These are the expected rows for each line in order. The second line's 09:12:44 PM comes
        /// out as 21:12:44, so 12-hour times are read as well.
        /// </summary>
        private static readonly string[] Rows =
        {
            "21:05:07 All Clear 5 3.7 18 3 120",
            "21:12:44 Red Alert 10 0.8 256 7 -500",
            "21:40:12 Test Failed - D 0 0.0 19 0 0"
        };

        /// <summary>Writes each line obfuscated on its own, as the console's archive does.</summary>
        private static string WriteArchive(string name, Encoding encoding, params string[] lines)
        {
            // A new folder on every call keeps files from different tests and runs apart.
            var folder = Path.Combine(Path.GetTempPath(), "archive-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            // Each line is encoded on its own and ended with CRLF, and the whole text is then
            // written in the chosen encoding.
            File.WriteAllText(path, string.Concat(lines.Select(l => Obfuscator.Obfuscate(l) + "\r\n")), encoding);
            return path;
        }

        private static string Row(ArchiveEntry e)
        {
            // Invariant formatting keeps DI's decimal separator a dot whatever the machine's
            // culture is.
            return FormattableString.Invariant($"{e.Time} {e.Status} {e.AD} {e.DI:0.0} {e.FCC} {e.LHL} {e.Energy}");
        }

        [Fact]
        public void OpenedFileGivesItsDatesAndEntries()
        {
            var path = WriteArchive(Name, Encoding.Unicode, Lines);

            var file = new ArchiveFileRepository().GetFile(path);

            Assert.Equal(new DateTime(2021, 3, 14, 21, 5, 7), file.StartDate);
            Assert.Equal(new DateTime(2021, 3, 14, 21, 40, 12), file.EndDate);
            Assert.Equal(Rows, file.ArchiveEntries.Select(Row));
            Assert.All(file.ArchiveEntries, e => Assert.Equal(path, e.ArchiveFilePath));
            // A file that runs past midnight ends on the next day.
            var overnight = new ArchiveFileRepository().GetFile(WriteArchive("TX1234_03.14.2021_11.50.00 PM.txt", Encoding.Unicode, Lines[2].Replace("21:40:12", "00:10:00")));
            // The last entry, at 00:10:00, falls before the 11:50 PM start, so the end date moves
            // to the next day.
            Assert.Equal(new DateTime(2021, 3, 15, 0, 10, 0), overnight.EndDate);
        }

        [Fact]
        public void FileNameWithoutStartDateGivesNoDates()
        {
            // The name has a date but no start time, so neither date is set.
            var file = new ArchiveFileRepository().GetFile(WriteArchive("TX1234_03.14.2021.txt", Encoding.Unicode, Lines));

            Assert.Null(file.StartDate);
            Assert.Null(file.EndDate);
        }

        [Fact]
        public void AsciiFileIsReadThroughTheFallbackAndTextThatIsNoArchiveFails()
        {
            var ascii = WriteArchive(Name, Encoding.ASCII, Lines);
            var text = Path.Combine(Path.GetDirectoryName(ascii), "notes.txt");
            File.WriteAllText(text, "# not an archive #\r\n", Encoding.ASCII);

            Assert.Equal(Rows, new ArchiveEntryRepository().GetEntries(ascii).Select(Row));
            var error = Assert.Throws<FormatException>(() => new ArchiveEntryRepository().GetEntries(text));
            Assert.StartsWith("Unable to automatically determine encoding", error.Message);
        }
    }
}
