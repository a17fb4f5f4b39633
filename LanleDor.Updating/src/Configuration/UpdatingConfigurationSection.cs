/*
 * Maps the attributes of the 'updating' configuration element to typed properties, with updateUri
 * required and the rest defaulting to empty strings.
 */
namespace LanleDor.Updating.Configuration
{
    using System;
    using System.Configuration;

    public class UpdatingConfigurationSection
        : ConfigurationSection
    {
        /// <summary>
        /// A missing updateUri attribute makes the section fail to load rather than yielding null.
        /// </summary>
        [ConfigurationProperty("updateUri", IsRequired = true)]
        public Uri UpdateUri
        {
            get { return (Uri)this["updateUri"]; }
            set { this["updateUri"] = value; }
        }

        /// <summary>
        /// The empty default lets callers treat blank as unset and fall back to the temp folder.
        /// </summary>
        [ConfigurationProperty("downloadToFolder", DefaultValue = "")]
        public string DownloadToFolder
        {
            get { return (string)this["downloadToFolder"]; }
            set { this["downloadToFolder"] = value; }
        }

        [ConfigurationProperty("username", DefaultValue = "")]
        public string Username
        {
            get { return (string)this["username"]; }
            set { this["username"] = value; }
        }

        [ConfigurationProperty("password", DefaultValue = "")]
        public string Password
        {
            get { return (string)this["password"]; }
            set { this["password"] = value; }
        }
    }
}
