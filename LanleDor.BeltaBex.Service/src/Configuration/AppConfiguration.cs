namespace LanleDor.BeltaBex.Service.Configuration
{
    using System;
    using System.Configuration;
    using System.IO;

    using LanleDor.IO;

    internal static class AppConfiguration
    {
        static AppConfiguration() { }

        /// <summary>
        /// The setting taken from the program's own folder, whatever the working directory; throws
        /// when the setting is absent.
        /// </summary>
        public static string TestSequencesPath
        {
            get { return Path.Combine(Path.GetDirectoryName(FileHelper.ExePath), ConfigurationManager.AppSettings["TestSequencesPath"]); }
        }

        public static Uri LicenseRenewalBaseUri
        {
            // Throws when the setting is missing or is not a valid absolute URI.
            get { return new Uri(ConfigurationManager.AppSettings["LicenseRenewalBaseUri"]); }
        }
    }
}
