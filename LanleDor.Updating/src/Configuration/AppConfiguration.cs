/*
 * Reads the 'updating' section of the application configuration once and exposes its values as
 * static properties, which WebUpdateClient uses as fallbacks when no URI, folder or credentials
 * are passed in.
 */
namespace LanleDor.Updating.Configuration
{
    using System;
    using System.Configuration;

    internal static class AppConfiguration
    {
        private static readonly UpdatingConfigurationSection UpdatingConfigurationSection;

        /// <summary>
        /// Runs on first property access; a missing section surfaces as a
        /// TypeInitializationException, and every later access fails the same way.
        /// </summary>
        static AppConfiguration()
        {
            UpdatingConfigurationSection = (UpdatingConfigurationSection)ConfigurationManager.GetSection("updating");

            if (UpdatingConfigurationSection == null)
            {
                throw new ConfigurationErrorsException("Unable to load configuration for updating. Configuration section 'updating' does not exist.");
            }
        }

        public static Uri UpdateUri
        {
            get { return UpdatingConfigurationSection.UpdateUri; }
        }

        public static string DownloadToFolder
        {
            get { return UpdatingConfigurationSection.DownloadToFolder; }
        }

        public static string Username
        {
            get { return UpdatingConfigurationSection.Username; }
        }

        public static string Password
        {
            get { return UpdatingConfigurationSection.Password; }
        }
    }
}
