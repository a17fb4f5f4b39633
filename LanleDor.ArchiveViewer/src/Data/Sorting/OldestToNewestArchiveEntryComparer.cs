/*
 * Sorts archive entries by their Time value, earliest first. Like the other comparers, it is
 * marked for XML settings storage.
 */
using System;
using System.Collections;
using System.Configuration;

namespace LanleDor.ArchiveViewer.Data.Sorting
{
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public class OldestToNewestArchiveEntryComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            if (x is ArchiveEntry && y is ArchiveEntry)
            {
                ArchiveEntry leftEntry = x as ArchiveEntry;
                ArchiveEntry rightEntry = y as ArchiveEntry;
                // For example, with x at 08:00 and y at 09:00 the result is negative, so x comes
                // first. When x has no Time, the result is -1, which places x before y.
                return (leftEntry.Time.HasValue) ? leftEntry.Time.Value.CompareTo(rightEntry.Time) : -1;
            }
            else
            {
                throw new ArgumentException("Both argument 'x' and argument 'y' must be of type LanleDor.ArchiveViewer.Data.ArchiveEntry.");
            }
        }
    }
}
