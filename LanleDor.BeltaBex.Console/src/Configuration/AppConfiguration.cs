/*
 * Holds the console's settings. Two paths are fixed once in the static constructor. Three values
 * are read from appSettings on every access, with no caching. A missing key gives null for the two
 * string settings, while LicenseRenewalBaseUri builds a new Uri on each get, so a missing or
 * malformed value throws there and not at startup.
 */
using System;
using System.Configuration;
using System.IO;
using LanleDor.IO;
using Environment = System.Environment;

namespace LanleDor.BeltaBex.Console.Configuration
{
    static class AppConfiguration
    {
        static AppConfiguration()
        {
            // Fixed per machine: the common application data folder with the LanleDor/BeltaBex
            // subfolder, for example C:\ProgramData\LanleDor/BeltaBex.
            ProgramDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LanleDor/BeltaBex");

            // The viewer executable is expected in the same folder as FileHelper.ExePath; the path
            // is only built here, not checked for existence.
            ArchiveToolPath = Path.Combine(Path.GetDirectoryName(FileHelper.ExePath), "LanleDor.ArchiveViewer.exe");
        }

        public static string ProgramDataFolder { get; private set; }

        public static string TestSequencesPath
        {
            get { return ConfigurationManager.AppSettings["TestSequencesPath"]; }
        }

        public static string TestFailCodesDocumentURL
        {
            get { return ConfigurationManager.AppSettings["TestFailCodesDocumentURL"]; }
        }

        public static Uri LicenseRenewalBaseUri
        {
            get { return new Uri(ConfigurationManager.AppSettings["LicenseRenewalBaseUri"]); }
        }

        public static string ArchiveToolPath { get; private set; }
    }
}
