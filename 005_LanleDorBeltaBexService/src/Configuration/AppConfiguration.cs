namespace LanleDor.BeltaBex.Service.Configuration
{
    using System;
    using System.Configuration;

    internal static class AppConfiguration
    {
        static AppConfiguration() { }

        /// <summary>
        /// Returns null when the setting is absent.
        /// </summary>
        public static string TestSequencesPath
        {
            get { return ConfigurationManager.AppSettings["TestSequencesPath"]; }
        }

        public static Uri LicenseRenewalBaseUri
        {
            // Throws when the setting is missing or is not a valid absolute URI.
            get { return new Uri(ConfigurationManager.AppSettings["LicenseRenewalBaseUri"]); }
        }
    }
}
