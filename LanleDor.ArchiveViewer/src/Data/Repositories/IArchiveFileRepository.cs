namespace LanleDor.ArchiveViewer.Data.Repositories
{
    /// <summary>
    /// Defines requirements for any object that provides formatting, creation, and persistence support for ArchiveFile objects.
    /// </summary>
    public interface IArchiveFileRepository
    {
        /// <summary>
        /// Gets an archive file based on the specified file path.
        /// </summary>
        /// <param name="filePath">Full path to an archive file.</param>
        /// <returns>an ArchiveFile entry associated with the specified file.</returns>
        ArchiveFile GetFile(string filePath);
    }
}
