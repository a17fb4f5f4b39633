using System.Collections.Generic;
using System.IO;
using LanleDor.IO;

namespace LanleDor.ArchiveViewer.Configuration
{
    /// <summary>
    /// A translation object for the beltabex.ini LanleDor system configuration file.
    /// </summary>
    public class BeltaBexConfiguration : IBeltaBexConfiguration
    {
        private Dictionary<string, string> configurationDictionary = new Dictionary<string, string>();

        public BeltaBexConfiguration()
        {
        }

        /// <summary>
        /// Loads a configuration file located in the common application data path.
        /// </summary>
        public void Load()
        {
            this.Load(this.DefaultConfigurationPath);
        }

        /// <summary>
        /// Loads the specified configuration file.
        /// </summary>
        /// <param name="filePath">Full path to a beltabex.ini file.</param>
        public void Load(string filePath)
        {
            // A missing file leaves the previous dictionary unchanged and the configuration not
            // loaded, so a later Load finds the file once it has been saved.
            if (File.Exists(filePath))
            {
                this.configurationDictionary = this.ParseConfigurationFile(filePath);
                this.IsLoaded = true;
            }
        }

        public Dictionary<string, string> ParseConfigurationFile(string filePath)
        {
            // The file is read with its detected encoding. Lines split
            // only on the platform newline.
            string[] lines = Obfuscator.Unobfuscate(File.ReadAllText(filePath)).Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries);

            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (string line in lines)
            {
                // Only the text up to the second '=' is kept, so a value containing '=' is cut
                // short. Lines without '=' are skipped.
                string[] lineParts = line.Split('=');
                if (lineParts != null && lineParts.Length >= 2)
                {
                    string keyComponent = lineParts[0].ToLowerInvariant();
                    string valueComponent = lineParts[1];
                    // Add throws on a repeated key, and keys that differ only in case also collide
                    // after lowering.
                    dictionary.Add(keyComponent, valueComponent);
                }
            }

            return dictionary;
        }

        public string DefaultConfigurationPath
        {
            get
            {
                const string configurationFileName = "LanleDor\\BeltaBex\\beltabex.ini";
                string commonApplicationDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                return Path.Combine(commonApplicationDataPath, configurationFileName);
            }
        }

        /// <summary>
        /// Gets the full path to the archive folder.
        /// </summary>
        public string ArchiveFolder
        {
            get
            {
                // The lookup key includes the brackets, since keys are stored exactly as written,
                // only lowered.
                if (this.configurationDictionary.ContainsKey("[archivefolderpath]"))
                {
                    return this.configurationDictionary["[archivefolderpath]"] ?? string.Empty;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating if a configuration file has been loaded.
        /// </summary>
        public bool IsLoaded { get; private set; }
    }
}
