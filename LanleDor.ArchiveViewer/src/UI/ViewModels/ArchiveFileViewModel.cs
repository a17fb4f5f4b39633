/*
 * Drives opening, showing, printing and exporting one archive file, and owns the filter and sort
 * view models. An open, from the first command-line argument or the open dialog, starts a new STA
 * thread that loads the file through a repository under a lock. It also updates IsOpening, IsOpen
 * and LastOpenTime. Setting ArchiveFile copies the entries, builds a collection view of the copy
 * on the UI thread, and hands that single view to the filter view model and then the sort view
 * model. The print preview and CSV export both read this view model.
 */
namespace LanleDor.ArchiveViewer.UI.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Data;
    using System.Windows.Input;
    using Microsoft.Win32;
    using LanleDor.ArchiveViewer.Configuration;
    using LanleDor.ArchiveViewer.Data;
    using LanleDor.ArchiveViewer.Data.Filtering;
    using LanleDor.ArchiveViewer.Data.Repositories;
    using LanleDor.ArchiveViewer.Data.Sorting;
    using LanleDor.ArchiveViewer.Exporting;
    using LanleDor.ArchiveViewer.Printing;
    using LanleDor.Diagnostics;
    using LanleDor.UI.Input;

    public class ArchiveFileViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The filter and sort view models are created before the command-line open starts, because
        /// the loader thread pushes the new entry view into both of them.
        /// </summary>
        public ArchiveFileViewModel()
        {
            this.filterViewModel = new ArchiveEntryFilterViewModel();
            this.sortViewModel = new ArchiveEntrySortViewModel();
            this.configuration = new BeltaBexConfiguration();

            this.OpenCommand = new ActionCommand(this.OpenAsync);
            this.PrintPreviewCommand = new ActionCommand(this.PrintPreview);
            this.ExportToCsvCommand = new ActionCommand(this.ExportToCsv);

            // The console starts the viewer with an archive file path as the first argument.
            string[] arguments = System.Environment.GetCommandLineArgs();
            // Element 0 is the program itself, so element 1 is the first argument. Any further
            // arguments are ignored.
            if (arguments.Length > 1)
            {
                this.Open(arguments[1]);
            }
        }

        /// <summary>
        /// The dialog is shown on the calling thread. Only after OK is the load handed to Open;
        /// cancelling does nothing. A missing file is reported at Normal level, and every other
        /// failure at Blocker.
        /// </summary>
        private void OpenAsync()
        {
            try
            {
                OpenFileDialog openFileDialog = this.CreateOpenFileDialog();
                Nullable<bool> result = openFileDialog.ShowDialog();

                if (result == true)
                {
                    this.Open(openFileDialog.FileName);
                }
            }
            catch (FileNotFoundException fnfe)
            {
                ErrorReporting.GetResponse(fnfe, false, true, ErrorResolutionContext.Archiving, UserDamageLevel.Normal);
            }
            catch (Exception exception)
            {
                ErrorReporting.GetResponse(exception, false, true, ErrorResolutionContext.Archiving, UserDamageLevel.Blocker);
            }
        }

        /// <summary>
        /// Each open gets a new thread. The apartment state has to be chosen before Start.
        /// </summary>
        private void Open(string filePath)
        {
            Thread openThread = new Thread(new ParameterizedThreadStart(this.LoadArchive));
            openThread.SetApartmentState(ApartmentState.STA);
            openThread.Start(filePath);
        }

        /// <summary>
        /// The lock serializes overlapping opens, so a second open waits until the first has
        /// finished. If GetFile throws, ArchiveFile and the entry view keep their previous values.
        /// The status properties raise their change notifications from this thread.
        /// </summary>
        private void LoadArchive(Object filePathArgument)
        {
            // Convert.ToString turns a null argument into an empty string.
            var filePath = Convert.ToString(filePathArgument);
            lock (this.Synchronizer)
            {
                ArchiveFileRepository archiveFileRepository = new ArchiveFileRepository();
                Stopwatch stopwatch = new Stopwatch();

                this.IsOpen = false;
                this.IsOpening = true;
                stopwatch.Start();

                try
                {
                    // The setter reads the entries on this background thread and rebuilds the
                    // entry view on the UI thread.
                    this.ArchiveFile = archiveFileRepository.GetFile(filePath);
                }
                catch (FileNotFoundException fnfe)
                {
                    ErrorReporting.GetResponse(fnfe, false, true, ErrorResolutionContext.Archiving, UserDamageLevel.Normal);
                }
                catch (Exception exception)
                {
                    ErrorReporting.GetResponse(exception, false, true, ErrorResolutionContext.Archiving, UserDamageLevel.Blocker);
                }
                finally
                {
                    stopwatch.Stop();
                    // IsOpen becomes true whether or not the load succeeded. LastOpenTime records
                    // the elapsed milliseconds of the attempt, including failed ones.
                    this.IsOpen = true;
                    this.IsOpening = false;
                    this.LastOpenTime = stopwatch.ElapsedMilliseconds;
                }
            }
        }

        /// <summary>
        /// Failures while building or previewing the print document are reported at Blocker level.
        /// </summary>
        private void PrintPreview()
        {
            try
            {
                ArchiveFileViewModelPrintDocument printDocument = new ArchiveFileViewModelPrintDocument(this);
                printDocument.PrintPreview();
            }
            catch (Exception exception)
            {
                ErrorReporting.GetResponse(exception, false, true, ErrorResolutionContext.Archiving, UserDamageLevel.Blocker);
            }
        }

        /// <summary>
        /// The suggested file name is the archive's name without its extension, and the exporter
        /// writes the entries as the view currently filters and sorts them.
        /// </summary>
        private void ExportToCsv()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Export to CSV";
            saveFileDialog.DefaultExt = "csv";
            saveFileDialog.Filter = "CSV Files|*.csv";
            saveFileDialog.FileName = Path.GetFileNameWithoutExtension(this.ArchiveFile.FilePath);

            bool? result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                CsvFileArchiveFileViewModelExporter exporter = new CsvFileArchiveFileViewModelExporter(saveFileDialog.FileName);
                try
                {
                    exporter.Export(this);
                }
                catch (IOException ioe) when ((ioe.HResult & 0xFFFF) == 32)
                {
                    ErrorReporting.GetResponse(ioe, false, false, ErrorResolutionContext.Archiving, UserDamageLevel.Normal);
                }
                catch (Exception exception)
                {
                    ErrorReporting.GetResponse(exception, false, true, ErrorResolutionContext.Archiving, UserDamageLevel.Blocker);
                }
            }
        }

        /// <summary>
        /// The configuration is loaded only once, for the first dialog. If it has no archive
        /// folder, the dialog keeps its own default directory. Only .txt files are offered.
        /// </summary>
        private OpenFileDialog CreateOpenFileDialog()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            if (!this.configuration.IsLoaded)
            {
                this.configuration.Load();
            }

            openFileDialog.Title = "Select an archive file to view.";
            openFileDialog.Filter = "Text Files|*.txt";

            if (!String.IsNullOrEmpty(this.configuration.ArchiveFolder))
            {
                openFileDialog.InitialDirectory = this.configuration.ArchiveFolder;
            }

            return openFileDialog;
        }

        public ArchiveFile ArchiveFile
        {
            get
            {
                return this.archiveFile;
            }

            // The field is assigned before the dispatcher call because the ArchiveEntries setter
            // reads this file's start and end dates. Dispatcher.Invoke blocks the loader thread
            // until the UI thread has built the view and passed it to the filter and sort view
            // models. Only then is the ArchiveFile change raised, from the loader thread.
            private set
            {
                if (!Object.ReferenceEquals(this.archiveFile, value))
                {
                    this.archiveFile = value;
                    // A copy of the entries goes into the view, so filtering and sorting never
                    // change the archive file's own collection. The file is read on the calling
                    // (loader) thread; the view is made on the UI thread, which owns it.
                    var entries = this.archiveFile.ArchiveEntries.ToList();
                    // A new list gets a new default view, a ListCollectionView, so the
                    // ArchiveEntries reference check always passes on a new file. Being a
                    // ListCollectionView also lets the sort apply CustomSort and the CSV exporter
                    // read it as a CollectionView.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => this.ArchiveEntries = CollectionViewSource.GetDefaultView(entries));
                    this.OnPropertyChanged("ArchiveFile");
                }
            }
        }

        public ICollectionView ArchiveEntries
        {
            get
            {
                return this.archiveEntries;
            }

            private set
            {
                if (!Object.ReferenceEquals(value, this.archiveEntries))
                {
                    this.archiveEntries = value;
                    // The filter view model gets the view first, which installs the current
                    // predicate, and then each time bound below refilters it once.
                    this.filterViewModel.ArchiveEntries = this.archiveEntries;
                    // The maximum time is set before the minimum; a file with no dates, or one whose
                    // end falls on a later day than its start, gets the full floor-to-ceiling range.
                    bool overnight = this.archiveFile.EndDate?.Date > this.archiveFile.StartDate?.Date;
                    this.filterViewModel.MaximumTime = this.archiveFile.EndDate.HasValue && !overnight ? this.archiveFile.EndDate.Value.TimeOfDay : ArchiveEntryFilter.TimeCeiling;
                    this.filterViewModel.MinimumTime = this.archiveFile.StartDate.HasValue && !overnight ? this.archiveFile.StartDate.Value.TimeOfDay : ArchiveEntryFilter.TimeFloor;
                    // The sort view model gets the view last, and assigning it applies the saved
                    // comparer.
                    this.sortViewModel.ArchiveEntries = this.archiveEntries;
                    this.OnPropertyChanged("ArchiveEntries");
                }
            }
        }

        public ArchiveEntryFilterViewModel FilterViewModel
        {
            get
            {
                return this.filterViewModel;
            }

            private set
            {
                if (!Object.ReferenceEquals(value, this.filterViewModel))
                {
                    this.filterViewModel = value;
                    this.OnPropertyChanged("FilterViewModel");
                }
            }
        }

        public ArchiveEntrySortViewModel SortViewModel
        {
            get
            {
                return this.sortViewModel;
            }

            private set
            {
                if (!Object.ReferenceEquals(value, this.sortViewModel))
                {
                    this.sortViewModel = value;
                    this.OnPropertyChanged("SortViewModel");
                }
            }
        }

        public Boolean IsOpen
        {
            get
            {
                return this.isOpen;
            }

            private set
            {
                if (value != this.isOpen)
                {
                    this.isOpen = value;
                    this.OnPropertyChanged("IsOpen");
                }
            }
        }

        /// <summary>
        /// True while LoadArchive is reading a file.
        /// </summary>
        public Boolean IsOpening
        {
            get
            {
                return this.isOpening;
            }

            private set
            {
                if (value != this.isOpening)
                {
                    this.isOpening = value;
                    this.OnPropertyChanged("IsOpening");
                }
            }
        }

        /// <summary>
        /// Measured in milliseconds, for the most recent load attempt.
        /// </summary>
        public Int64 LastOpenTime
        {
            get
            {
                return this.lastOpenTime;
            }

            private set
            {
                if (value != this.lastOpenTime)
                {
                    this.lastOpenTime = value;
                    this.OnPropertyChanged("LastOpenTime");
                }
            }
        }

        public ICommand OpenCommand
        {
            get;
            private set;
        }
        
        public ICommand PrintPreviewCommand
        {
            get;
            private set;
        }
        
        public ICommand ExportToCsvCommand
        {
            get;
            set;
        }
        
        private ArchiveFile archiveFile;
        private ICollectionView archiveEntries;

        private ArchiveEntryFilterViewModel filterViewModel;
        private ArchiveEntrySortViewModel sortViewModel;

        private Boolean isOpen;
        private Boolean isOpening;
        private Int64 lastOpenTime;

        /// <summary>
        /// Loaded lazily by CreateOpenFileDialog.
        /// </summary>
        private readonly IBeltaBexConfiguration configuration;

        /// <summary>
        /// Used only by LoadArchive, to keep loads from overlapping.
        /// </summary>
        private readonly object Synchronizer = new object();
    }
}
