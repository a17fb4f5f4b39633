using System.Collections.Generic;

namespace LanleDor.ArchiveViewer.Data.Repositories
{
    /// <summary>
    /// Defines requirements for any object that provides formatting, creation, and persistence support for ArchiveEntry objects.
    /// </summary>
    public interface IArchiveEntryRepository
    {
        /// <summary>
        /// Gets a list of archive entries from the specified archive file.
        /// </summary>
        /// <param name="archiveFilePath">Full path to an archive file.</param>
        /// <returns>a list of every archive entry contained in the specified archive file.</returns>
        List<ArchiveEntry> GetEntries(string archiveFilePath);
    }
}
