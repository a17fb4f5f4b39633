/*
 * Writes the archive shown by an ArchiveFileViewModel to a CSV file. The output is a header block
 * with the file name and start and end date/time, a blank line, a column header row, and then one
 * row per entry. Entries are read through the CollectionView by index, so the rows follow the
 * view's current filter and sort order rather than the file's full entry list. The target path is
 * checked once in the constructor and used by Export.
 */
namespace LanleDor.ArchiveViewer.Exporting
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Data;
    using LanleDor.ArchiveViewer.Data;
    using LanleDor.ArchiveViewer.UI.ViewModels;

    public sealed class CsvFileArchiveFileViewModelExporter : IArchiveFileViewModelExporter
    {
        public CsvFileArchiveFileViewModelExporter(String targetFile)
        {
            if (String.IsNullOrEmpty(targetFile))
            {
                throw new ArgumentException("Target file path cannot be null or empty.");
            }

            this.targetFile = targetFile;
        }

        public void Export(ArchiveFileViewModel viewModel)
        {
            // File.Create replaces any existing file at the path. Failures such as the file being
            // open elsewhere propagate to the caller, and the using block disposes the writer and
            // its stream.
            using (StreamWriter writer = new StreamWriter(File.Create(this.targetFile)))
            {
                writer.WriteLine(Path.GetFileName(viewModel.ArchiveFile.FilePath));
                writer.Write("Start Date/Time,");
                // With no start date, the line is still written as just the label and a comma, so
                // the header block always has the same number of lines. The date and the time go
                // into two separate columns.
                if (viewModel.ArchiveFile.StartDate.HasValue)
                {
                    DateTime startDateTime = viewModel.ArchiveFile.StartDate.Value;
                    writer.Write(String.Join(",", startDateTime.ToString("yyyy-MM-dd"), startDateTime.ToString("HH:mm:ss")));
                }
                writer.WriteLine();
                
                writer.Write("End Date/Time,");
                if (viewModel.ArchiveFile.EndDate.HasValue)
                {
                    DateTime endDateTime = viewModel.ArchiveFile.EndDate.Value;
                    writer.Write(String.Join(",", endDateTime.ToString("yyyy-MM-dd"), endDateTime.ToString("HH:mm:ss")));
                }
                writer.WriteLine();
                writer.WriteLine();

                writer.WriteLine("Time,Status,AD,DI,FCC,LHL,Energy");
                // If the view is not a CollectionView, only the header lines are written. Items
                // that are not ArchiveEntry objects are skipped.
                var collectionView = viewModel.ArchiveEntries as CollectionView;
                if (collectionView != null)
                {
                    for (var i = 0; i < collectionView.Count; i++)
                    {
                        ArchiveEntry archiveEntry = collectionView.GetItemAt(i) as ArchiveEntry;
                        if (archiveEntry != null)
                        {
                            // An entry without a time gets an empty first column. A parsed time
                            // prints as hh:mm:ss, for example 14:05:30. DI is rounded to one
                            // decimal, so 4.56 becomes "4.6".
                            writer.WriteLine(String.Join(",", archiveEntry.Time.HasValue ? archiveEntry.Time.Value.ToString() : String.Empty,
                                                              archiveEntry.Status,
                                                              archiveEntry.AD.ToString(),
                                                              archiveEntry.DI.ToString("0.0"),
                                                              archiveEntry.FCC.ToString(),
                                                              archiveEntry.LHL.ToString(),
                                                              archiveEntry.Energy.ToString()));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set only in the constructor and never null or empty.
        /// </summary>
        private String targetFile;
    }
}
