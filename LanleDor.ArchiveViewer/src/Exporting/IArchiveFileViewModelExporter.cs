using LanleDor.ArchiveViewer.UI.ViewModels;

namespace LanleDor.ArchiveViewer.Exporting
{
    /// <summary>
    /// Provides a mechanism for exporting an ArchiveFileViewModel instance to a predefined format.
    /// </summary>
    public interface IArchiveFileViewModelExporter
    {
        /// <summary>
        /// Performs the export operation.
        /// </summary>
        /// <param name="viewModel">An instance of type ArchiveFileViewModel to export.</param>
        void Export(ArchiveFileViewModel viewModel);
    }
}
