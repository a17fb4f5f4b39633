/*
 * Offers four sort orders for archive entries and applies the chosen one to the entry view shared
 * with the filter and file view models. The options sit in a collection view whose current item is
 * the selection, and the last choice is restored from settings by its ID. Whenever the current
 * option changes, or any property of this view model changes, ApplySort sets the option's comparer
 * as the view's CustomSort and saves the option ID. Sorting and saving only happen when the entry
 * view is a ListCollectionView.
 */
namespace LanleDor.ArchiveViewer.UI.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Windows.Data;
    using LanleDor.ArchiveViewer.Data.Sorting;
    using LanleDor.ArchiveViewer.Properties;
    using LanleDor.Diagnostics;

    public class ArchiveEntrySortViewModel : NotifyPropertyChangedBase
    {
        public ArchiveEntrySortViewModel()
        {
            // The IDs are what settings store, so changing an ID changes which option a saved
            // choice restores.
            List<SortOption> options = new List<SortOption>
            {
                new SortOption() { SortOptionID = 0, Description = "Oldest to Newest (Default)", Comparer = new OldestToNewestArchiveEntryComparer() },
                new SortOption() { SortOptionID = 1, Description = "Newest to Oldest", Comparer = new NewestToOldestArchiveEntryComparer() },
                new SortOption() { SortOptionID = 2, Description = "Highest to Lowest Threat", Comparer = new HighestToLowestThreatArchiveEntryComparer() },
                new SortOption() { SortOptionID = 3, Description = "Lowest to Highest Threat", Comparer = new LowestToHighestThreatArchiveEntryComparer() }
            };

            // If the saved ID matches none of the options, FindIndex gives -1. The default view
            // then keeps its initial current item, the first option, "Oldest to Newest".
            int defaultSelectableSortOptionPosition = options.FindIndex(o => o.SortOptionID == Settings.Default.ArchiveEntrySortOptionID);
            // Assigning the field rather than the property raises no notification, so nothing is
            // sorted or saved during construction.
            this.selectableSortOptions = CollectionViewSource.GetDefaultView(options);
            if (defaultSelectableSortOptionPosition != -1)
            {
                // The saved choice is restored before the CurrentChanged handler is attached, so
                // restoring it neither sorts nor saves.
                this.SelectableSortOptions.MoveCurrentToPosition(defaultSelectableSortOptionPosition);
            }

            this.SelectableSortOptions.CurrentChanged += this.SelectableSortOptions_CurrentChanged;
        }

        /// <summary>
        /// Exceptions from applying the sort are reported and not rethrown, so a selection change
        /// cannot break the UI.
        /// </summary>
        private void SelectableSortOptions_CurrentChanged(object sender, EventArgs e)
        {
            try
            {
                this.ApplySort();
            }
            catch (Exception exception)
            {
                ErrorReporting.GetResponse(exception, false, true, ErrorResolutionContext.Archiving, UserDamageLevel.Normal);
            }
        }

        /// <summary>
        /// Every property change re-applies the sort before notifying. Assigning ArchiveEntries is
        /// what puts the selected comparer on a newly opened file's view.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            try
            {
                this.ApplySort();

                base.OnPropertyChanged(propertyName);
            }
            catch (Exception exception)
            {
                ErrorReporting.GetResponse(exception, false, true, ErrorResolutionContext.Archiving, UserDamageLevel.Normal);
            }
        } 

        private void ApplySort()
        {
            // CurrentItem can be null when the view has no current option. The sort is then
            // cleared and nothing is saved.
            SortOption currentOption = this.SelectableSortOptions.CurrentItem as SortOption;

            // Only a ListCollectionView supports CustomSort. Any other view is left unsorted, and
            // the choice is not saved.
            ListCollectionView listView = this.ArchiveEntries as ListCollectionView;
            if (listView != null)
            {
                listView.CustomSort = currentOption?.Comparer;

                if (currentOption != null)
                {
                    // The choice is saved only while an entry view is attached.
                    Settings.Default.ArchiveEntrySortOptionID = currentOption.SortOptionID;
                    Settings.Default.Save();
                }
            }
        }

        public ICollectionView SelectableSortOptions
        {
            get
            {
                return this.selectableSortOptions;
            }

            private set
            {
                if (!Object.ReferenceEquals(value, this.selectableSortOptions))
                {
                    this.selectableSortOptions = value;
                    this.OnPropertyChanged("SelectableSortOptions");
                }
            }
        }
        
        public ICollectionView ArchiveEntries
        {
            get
            {
                return this.archiveEntries;
            }

            set
            {
                // This lock is separate from the one in the filter view model, although both view
                // models receive the same view.
                lock (this.ArchiveEntriesSynchronizer)
                {
                    if (!Object.ReferenceEquals(this.archiveEntries, value))
                    {
                        this.archiveEntries = value;
                        this.OnPropertyChanged("ArchiveEntries");
                    }
                }
            }
        }

        private ICollectionView archiveEntries;
        private ICollectionView selectableSortOptions;
        private readonly Object ArchiveEntriesSynchronizer = new Object();
    }
}
