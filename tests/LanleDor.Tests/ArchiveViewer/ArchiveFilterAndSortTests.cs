/*
 * Checks that the archive filter view model builds a predicate that keeps only entries inside
 * every inclusive bound and with a selected status, and that out-of-range bounds are clamped. It
 * also checks that the four archive comparers give the expected time and threat orders. A stub
 * ICollectionView captures the predicate so the test can call it directly.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using LanleDor.ArchiveViewer.Data;
using LanleDor.ArchiveViewer.Data.Sorting;
using LanleDor.ArchiveViewer.UI.ViewModels;
using Xunit;

namespace LanleDor.Tests.ArchiveViewer
{
    public class ArchiveFilterAndSortTests
    {
        /// <summary>
        /// The defaults sit exactly on every lower bound the filter test sets (AD 2, DI 1.0, FCC
        /// 10, LHL 1, energy -200) and use an allowed status; a null time gives an entry with no
        /// time.
        /// </summary>
        private static ArchiveEntry Entry(string time, string status = "All Clear", int ad = 2, double di = 1.0, int fcc = 10, int lhl = 1, int energy = -200)
        {
            return new ArchiveEntry { Time = time == null ? (TimeSpan?)null : TimeSpan.Parse(time), Status = status, AD = ad, DI = di, FCC = fcc, LHL = lhl, Energy = energy };
        }

        [Fact]
        public void FilterKeepsEntriesInsideEveryInclusiveRangeAndSelectedStatus()
        {
            var view = new FilterView();
            var vm = new ArchiveEntryFilterViewModel();
            vm.ArchiveEntries = view;
            // Maximum first, as the setters clamp each bound against the other (and the saved filter).
            vm.MaximumTime = new TimeSpan(23, 59, 59); vm.MinimumTime = new TimeSpan(21, 0, 0); vm.MaximumTime = new TimeSpan(21, 30, 0);
            vm.MaximumAd = 10; vm.MinimumAd = 2; vm.MaximumAd = 8;
            vm.MaximumDi = 9.9; vm.MinimumDi = 1.0; vm.MaximumDi = 5.0;
            vm.MaximumFcc = 9999; vm.MinimumFcc = 10; vm.MaximumFcc = 100;
            vm.MaximumLhl = 9; vm.MinimumLhl = 1; vm.MaximumLhl = 5;
            vm.MaximumEnergy = 99999; vm.MinimumEnergy = -200; vm.MaximumEnergy = 200;
            // Every status except Caution is selected, so a Caution entry is the only one refused
            // on status alone.
            foreach (var option in vm.SelectableStatusOptions)
            {
                option.IsSelected = option.Status != "Caution";
            }

            // This entry sits exactly on every lower bound and passes, so the minimums are
            // inclusive.
            Assert.True(view.Filter(Entry("21:00:00")));
            // This entry sits exactly on every upper bound (21:30, AD 8, DI 5.0, FCC 100, LHL 5,
            // energy 200) and also passes.
            Assert.True(view.Filter(Entry("21:30:00", "Red Alert", 8, 5.0, 100, 5, 200)));
            Assert.True(view.Filter(Entry("21:15:00", "Test Failed - C")));
            // Each entry steps one unit past exactly one bound (for example AD 9 against a maximum
            // of 8), or has no time, or has the deselected status; every one must be refused.
            Assert.All(new[]
            {
                Entry("20:59:59"), Entry("21:30:01"), Entry(null), Entry("21:10:00", "Caution"),
                Entry("21:10:00", ad: 1), Entry("21:10:00", ad: 9), Entry("21:10:00", di: 0.9), Entry("21:10:00", di: 5.1),
                Entry("21:10:00", fcc: 9), Entry("21:10:00", fcc: 101), Entry("21:10:00", lhl: 0), Entry("21:10:00", lhl: 6),
                Entry("21:10:00", energy: -201), Entry("21:10:00", energy: 201)
            }, e => Assert.False(view.Filter(e)));

            // A bound set past the other bound or past its limit is held at that bound.
            vm.MinimumAd = 9;
            vm.MaximumFcc = 5;
            vm.MinimumEnergy = -100000;
            // Traced: MinimumAd 9 is above MaximumAd 8 and becomes 8. MaximumFcc 5 is below
            // MinimumFcc 10 and becomes 10. MinimumEnergy -100000 is below the lowest allowed
            // value and becomes -99999.
            Assert.Equal(new object[] { 8, 10, -99999 }, new object[] { vm.MinimumAd, vm.MaximumFcc, vm.MinimumEnergy });
        }

        [Fact]
        public void ComparersOrderEntriesAsTheirNamesSay()
        {
            // Times and statuses are mixed up so that time order and threat order give different
            // sequences.
            var entries = new[] { Entry("21:10:00", "Caution"), Entry("21:00:00", "Red Alert"), Entry("21:20:00", "No Test"), Entry("21:05:00", "All Clear"), Entry("21:15:00", "Warning") };
            Func<IComparer, string> sorted = comparer =>
            {
                // Sorting a fresh copy each time starts every comparer from the same unsorted
                // order.
                var copy = entries.Cast<object>().ToArray();
                Array.Sort(copy, comparer);
                // Writes each sorted entry as its hh:mm time, so one string shows the whole order.
                return string.Join(",", copy.Cast<ArchiveEntry>().Select(e => e.Time.Value.ToString(@"hh\:mm")));
            };

            Assert.Equal("21:00,21:05,21:10,21:15,21:20", sorted(new OldestToNewestArchiveEntryComparer()));
            Assert.Equal("21:20,21:15,21:10,21:05,21:00", sorted(new NewestToOldestArchiveEntryComparer()));
            // Threat order traced by status: Red Alert 21:00, Warning 21:15, Caution 21:10, All
            // Clear 21:05, No Test 21:20.
            Assert.Equal("21:00,21:15,21:10,21:05,21:20", sorted(new HighestToLowestThreatArchiveEntryComparer()));
            // This is exactly the reverse of the highest-to-lowest order.
            Assert.Equal("21:20,21:05,21:10,21:15,21:00", sorted(new LowestToHighestThreatArchiveEntryComparer()));
            // The non-generic Compare refuses an operand that is not an ArchiveEntry.
            Assert.Throws<ArgumentException>(() => new OldestToNewestArchiveEntryComparer().Compare(entries[0], "21:00"));
        }

        /// <summary>The filter view model only sets the view's filter; the rest is unused.</summary>
        private sealed class FilterView : ICollectionView
        {
            /// <summary>
            /// This is the only member the test uses: the view model stores its predicate here, and
            /// the test calls it on single entries.
            /// </summary>
            public Predicate<object> Filter { get; set; }
            public bool CanFilter => true;
            public CultureInfo Culture { get; set; }
            public IEnumerable SourceCollection => null;
            public SortDescriptionCollection SortDescriptions => null;
            public bool CanSort => false;
            public bool CanGroup => false;
            public ObservableCollection<GroupDescription> GroupDescriptions => null;
            public ReadOnlyObservableCollection<object> Groups => null;
            public bool IsEmpty => true;
            public object CurrentItem => null;
            public int CurrentPosition => -1;
            public bool IsCurrentAfterLast => false;
            public bool IsCurrentBeforeFirst => true;
            public event CurrentChangingEventHandler CurrentChanging;
            public event EventHandler CurrentChanged;
            public event NotifyCollectionChangedEventHandler CollectionChanged;
            public bool Contains(object item) => false;
            public IDisposable DeferRefresh() => null;
            public bool MoveCurrentTo(object item) => false;
            public bool MoveCurrentToFirst() => false;
            public bool MoveCurrentToLast() => false;
            public bool MoveCurrentToNext() => false;
            public bool MoveCurrentToPosition(int position) => false;
            public bool MoveCurrentToPrevious() => false;
            public void Refresh() { }
            public IEnumerator GetEnumerator() => Enumerable.Empty<object>().GetEnumerator();
        }
    }
}
