using System;
using System.Collections.Generic;
using LanleDor.ArchiveViewer.Data.Repositories;

namespace LanleDor.ArchiveViewer.Data
{
    /// <summary>
    /// Represents metadata about an archive.
    /// </summary>
    public class ArchiveFile
    {
        private List<ArchiveEntry> archiveEntries;

        /// <summary>
        /// Gets or sets the full path to the archive.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Gets a list of archive entries available in this archive file.
        /// </summary>
        public List<ArchiveEntry> ArchiveEntries
        {
            get
            {
                // Entries are read from the file on first access and then cached, so later changes
                // to FilePath do not reload them. A read failure throws here and leaves the cache
                // empty, so the next access tries again.
                if (this.archiveEntries == null)
                {
                    ArchiveEntryRepository entryRepository = new ArchiveEntryRepository();
                    this.archiveEntries = entryRepository.GetEntries(this.FilePath);
                }
                return this.archiveEntries;
            }
        }
    }
}
