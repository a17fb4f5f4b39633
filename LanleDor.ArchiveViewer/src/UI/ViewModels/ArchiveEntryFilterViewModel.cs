/*
 * Holds the archive entry filter criteria and applies them as a predicate on the entry view shared
 * with the sort and file view models. Criteria live in one ArchiveEntryFilter object, taken from
 * user settings or newly created, and are exposed as minimum/maximum pairs plus a list of
 * selectable statuses. Every property change goes through the overridden OnPropertyChanged. That
 * method copies the selected statuses into the filter, reinstalls the predicate unless filtering
 * is deferred, and saves the settings. Status check-box changes arrive as a
 * "SelectableStatusOptions" change. The select-all and unselect-all commands defer the per-option
 * refilter and raise one change at the end.
 */
namespace LanleDor.ArchiveViewer.UI.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using LanleDor.ArchiveViewer.Data.Filtering;
    using LanleDor.Collections;
    using LanleDor.Diagnostics;
    using LanleDor.UI.Input;

    public class ArchiveEntryFilterViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Built by the property initializer, before the constructor body runs, with one option per
        /// ArchiveEntryFilter.SelectableStatuses entry. This class never replaces the array.
        /// </summary>
        public StatusOption[] SelectableStatusOptions
        {
            get;
            private set;
        } = ArchiveEntryFilter.SelectableStatuses.Select(s => new StatusOption(s)).ToArray();

        public ArchiveEntryFilterViewModel() : base()
        {
            // Reusing the saved filter restores the previous session's bounds and statuses. This
            // same object is later written back to settings in ApplyFilter, so it is changed in
            // place.
            this.filter = Properties.Settings.Default.ArchiveEntryFilter == null ? new ArchiveEntryFilter() : Properties.Settings.Default.ArchiveEntryFilter;
            this.SelectAllStatusesCommand = new ActionCommand(() => { this.SelectAllStatuses(); });
            this.UnselectAllStatusesCommand = new ActionCommand(() => { this.UnselectAllStatuses(); });

            // Each option's initial state is set before its handler is attached, so loading the
            // saved selection does not raise a change for every option.
            foreach (StatusOption option in this.SelectableStatusOptions)
            {
                option.IsSelected = this.filter.Statuses.Contains(option.Status);
                // Any change to an option, not only IsSelected, is raised as a
                // SelectableStatusOptions change, which rebuilds filter.Statuses and refilters.
                option.PropertyChanged += (object sender, PropertyChangedEventArgs e) => {
                    this.OnPropertyChanged("SelectableStatusOptions"); // Raise a change so that the filter is applied.
                };
            }
        }
        
        /// <summary>
        /// The statuses are synced first, so the filter that ApplyFilter saves holds the current
        /// selection. Every property name, including the bounds and ArchiveEntries, reinstalls the
        /// predicate. If ApplyFilter throws, the exception is only reported and the base
        /// notification for that change is skipped.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            try
            {
                if (propertyName.Equals("SelectableStatusOptions"))
                {
                    this.filter.Statuses = this.SelectableStatusOptions.Where(o => o.IsSelected == true).Select(o => o.Status).ToArray();
                }

                // While deferFiltering is set, the status list is still rebuilt and the
                // notification is still raised; only the predicate reinstall is skipped.
                if (!this.deferFiltering)
                {
                    this.ApplyFilter();
                }

                base.OnPropertyChanged(propertyName);
            }
            catch (Exception exception)
            {
                ErrorReporting.GetResponse(exception, false, true, ErrorResolutionContext.Archiving, UserDamageLevel.Normal);
            }
        }

        private void ApplyFilter()
        {
            // With no view, or a view that cannot filter, nothing is applied and the settings are
            // not saved either.
            if (this.ArchiveEntries != null && this.ArchiveEntries.CanFilter)
            {
                lock (this.ArchiveEntriesSynchronizer)
                {
                    // The predicate reads the current property values each time the view evaluates
                    // it. Entries with no time are always hidden, and with no status selected
                    // every entry is hidden. Assigning a new Filter makes the view refresh.
                    this.ArchiveEntries.Filter = (object o) =>
                    {
                        var archiveEntry = o as Data.ArchiveEntry;
                        if (archiveEntry == null)
                        {
                            return false; 
                        }

                        return archiveEntry.Time.HasValue &&
                            Range.ContainsValue(this.MinimumTime, this.MaximumTime, archiveEntry.Time.Value) &&
                            this.SelectableStatusOptions.Exists(option => option.IsSelected && option.Status.Equals(archiveEntry.Status)) &&
                            Range.ContainsValue(this.MinimumAd, this.MaximumAd, archiveEntry.AD) &&
                            Range.ContainsValue(this.MinimumDi, this.MaximumDi, archiveEntry.DI) &&
                            Range.ContainsValue(this.MinimumFcc, this.MaximumFcc, archiveEntry.FCC) &&
                            Range.ContainsValue(this.MinimumLhl, this.MaximumLhl, archiveEntry.LHL) &&
                            Range.ContainsValue(this.MinimumEnergy, this.MaximumEnergy, archiveEntry.Energy);
                    };
                }

                // Save the filter.
                Properties.Settings.Default.ArchiveEntryFilter = this.filter;
                // The settings are saved on every refilter, that is on each property change while
                // a filterable view is attached.
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// The lock is the same one taken by the ArchiveEntries setter, so the view cannot be
        /// swapped in the middle of the loop. Setting deferFiltering stops the per-option changes
        /// from refiltering one by one. The single notification after the lock then syncs the
        /// statuses and refilters once.
        /// </summary>
        private void SelectAllStatuses()
        {
            lock (this.ArchiveEntriesSynchronizer)
            {
                this.deferFiltering = true;
                foreach (StatusOption option in this.SelectableStatusOptions)
                {
                    option.IsSelected = true;
                }
                this.deferFiltering = false;
            }

            this.OnPropertyChanged("SelectableStatusOptions");
        }

        /// <summary>
        /// Mirrors SelectAllStatuses. Once the final notification runs, no status is selected, so
        /// the predicate hides every entry.
        /// </summary>
        private void UnselectAllStatuses()
        {
            lock (this.ArchiveEntriesSynchronizer)
            {
                this.deferFiltering = true;
                foreach (StatusOption option in this.SelectableStatusOptions)
                {
                    option.IsSelected = false;
                }
                this.deferFiltering = false;
            }

            this.OnPropertyChanged("SelectableStatusOptions");
        }

        /// <summary>
        /// Every bound pair below follows one pattern. The getter reads the shared filter, and the
        /// setter passes Range.Coerce a fixed outer limit and the partner bound, then raises a
        /// change that refilters. AD's outer limits 0 and 10 match AdRangeValidationRule.
        /// </summary>
        public int MinimumAd
        {
            get
            {
                return this.filter.MinimumAd;
            }

            set
            {
                // The check compares the incoming value, not the coerced one. So if the stored
                // value differs from a requested value, setting that same value again passes the
                // check and raises another change.
                if (this.filter.MinimumAd != value)
                {
                    this.filter.MinimumAd = Range.Coerce(0, this.MaximumAd, value);
                    this.OnPropertyChanged("MinimumAd");
                }
            }
        }

        public int MaximumAd
        {
            get
            {
                return this.filter.MaximumAd;
            }

            set
            {
                if (this.filter.MaximumAd != value)
                {
                    this.filter.MaximumAd = Range.Coerce(this.MinimumAd, 10, value);
                    this.OnPropertyChanged("MaximumAd");
                }
            }
        }

        /// <summary>
        /// DI's outer limits 0.0 and 9.9 match DiRangeValidationRule. The inequality is an exact
        /// double comparison.
        /// </summary>
        public double MinimumDi
        {
            get
            {
                return this.filter.MinimumDi;
            }

            set
            {
                if (this.filter.MinimumDi != value)
                {
                    this.filter.MinimumDi = Range.Coerce(0.0, this.MaximumDi, value);
                    this.OnPropertyChanged("MinimumDi");
                }
            }
        }

        public double MaximumDi
        {
            get
            {
                return this.filter.MaximumDi;
            }

            set
            {
                if (this.filter.MaximumDi != value)
                {
                    this.filter.MaximumDi = Range.Coerce(this.MinimumDi, 9.9, value);
                    this.OnPropertyChanged("MaximumDi");
                }
            }
        }

        public int MinimumFcc
        {
            get
            {
                return this.filter.MinimumFcc;
            }

            set
            {
                if (this.filter.MinimumFcc != value)
                {
                    this.filter.MinimumFcc = Range.Coerce(0, this.MaximumFcc, value);
                    this.OnPropertyChanged("MinimumFcc");
                }
            }
        }

        public int MaximumFcc
        {
            get
            {
                return this.filter.MaximumFcc;
            }

            set
            {
                if (this.filter.MaximumFcc != value)
                {
                    // FCC's outer upper limit is 9999, and its lower limit is the current
                    // MinimumFcc.
                    this.filter.MaximumFcc = Range.Coerce(this.MinimumFcc, 9999, value);
                    this.OnPropertyChanged("MaximumFcc");
                }
            }
        }

        public int MinimumLhl
        {
            get
            {
                return this.filter.MinimumLhl;
            }

            set
            {
                if (this.filter.MinimumLhl != value)
                {
                    this.filter.MinimumLhl = Range.Coerce(0, this.MaximumLhl, value);
                    this.OnPropertyChanged("MinimumLhl");
                }
            }
        }

        public int MaximumLhl
        {
            get
            {
                return this.filter.MaximumLhl;
            }

            set
            {
                if (this.filter.MaximumLhl != value)
                {
                    // LHL's outer upper limit is 9.
                    this.filter.MaximumLhl = Range.Coerce(this.MinimumLhl, 9, value);
                    this.OnPropertyChanged("MaximumLhl");
                }
            }
        }

        public int MinimumEnergy
        {
            get
            {
                return this.filter.MinimumEnergy;
            }

            set
            {
                if (this.filter.MinimumEnergy != value)
                {
                    // Energy is the only field whose outer limits allow negatives, from -99999 to
                    // 99999.
                    this.filter.MinimumEnergy = Range.Coerce(-99999, this.MaximumEnergy, value);
                    this.OnPropertyChanged("MinimumEnergy");
                }
            }
        }

        public int MaximumEnergy
        {
            get
            {
                return this.filter.MaximumEnergy;
            }

            set
            {
                if (this.filter.MaximumEnergy != value)
                {
                    this.filter.MaximumEnergy = Range.Coerce(this.MinimumEnergy, 99999, value);
                    this.OnPropertyChanged("MaximumEnergy");
                }
            }
        }

        public TimeSpan MinimumTime
        {
            get
            {
                return this.filter.MinimumTime;
            }
            
            set
            {
                if (this.filter.MinimumTime != value)
                {
                    // The time limits come from ArchiveEntryFilter.TimeFloor and TimeCeiling.
                    // ArchiveFileViewModel sets MaximumTime and then MinimumTime each time a
                    // file's entry view is attached.
                    this.filter.MinimumTime = Range.Coerce(ArchiveEntryFilter.TimeFloor, this.MaximumTime, value);
                    this.OnPropertyChanged("MinimumTime");
                }
            }
        }

        public TimeSpan MaximumTime
        {
            get
            {
                return this.filter.MaximumTime;
            }
            
            set
            {
                if (this.filter.MaximumTime != value)
                {
                    this.filter.MaximumTime = Range.Coerce(this.MinimumTime, ArchiveEntryFilter.TimeCeiling, value);
                    this.OnPropertyChanged("MaximumTime");
                }
            }
        }

        public System.ComponentModel.ICollectionView ArchiveEntries
        {
            get
            {
                return this.archiveEntries;
            }

            // Assigning a new view raises a change that installs the current predicate on it,
            // which is how a newly opened file gets the existing criteria. Assigning the same
            // reference does nothing.
            set
            {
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

        public System.Windows.Input.ICommand SelectAllStatusesCommand
        {
            get;
            set;
        }

        public System.Windows.Input.ICommand UnselectAllStatusesCommand
        {
            get;
            set;
        }
        
        /// <summary>
        /// This is the same object that is stored in settings, and the bound setters change it in
        /// place.
        /// </summary>
        private ArchiveEntryFilter filter;
        private System.ComponentModel.ICollectionView archiveEntries;
        /// <summary>
        /// True only inside the loops of SelectAllStatuses and UnselectAllStatuses.
        /// </summary>
        private bool deferFiltering;
        /// <summary>
        /// Serializes swapping the view with the bulk status changes and with installing the
        /// predicate.
        /// </summary>
        private readonly object ArchiveEntriesSynchronizer = new object();
    }
}
