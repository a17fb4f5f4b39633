using System.Collections;

namespace LanleDor.ArchiveViewer.Data.Sorting
{
    /// <summary>
    /// Represents a selectable sorting option.
    /// </summary>
    public sealed class SortOption
    {
        /// <summary>
        /// Gets or sets a unique identifier.
        /// </summary>
        public int SortOptionID { get; set; }

        /// <summary>
        /// Gets or sets a description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a sort comparer.
        /// </summary>
        public IComparer Comparer { get; set; }
    }
}
