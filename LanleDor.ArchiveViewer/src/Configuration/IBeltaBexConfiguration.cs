namespace LanleDor.ArchiveViewer.Configuration
{
    /// <summary>
    /// Callers should check IsLoaded before reading ArchiveFolder. An unloaded configuration
    /// returns an empty string, not an error.
    /// </summary>
    public interface IBeltaBexConfiguration
    {
        /// <summary>
        /// Gets the default configuration path.
        /// </summary>
        string DefaultConfigurationPath { get; }

        /// <summary>
        /// Gets the full path to the Archive folder.
        /// </summary>
        string ArchiveFolder { get; }

        /// <summary>
        /// Gets a value indicating whether a configuration file has been loaded.
        /// </summary>
        bool IsLoaded { get; }

        /// <summary>
        /// Loads a configuration file located in the common application data path.
        /// </summary>
        void Load();

        /// <summary>
        /// Loads the specified configuration file.
        /// </summary>
        /// <param name="filePath">Full path to a beltabex.ini file.</param>
        void Load(string filePath);
    }
}
