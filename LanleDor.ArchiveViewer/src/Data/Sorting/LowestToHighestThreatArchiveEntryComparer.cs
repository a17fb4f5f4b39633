/*
 * Sorts archive entries so that a lower ArchiveEntryHelper.GetStatusPriority value of Status comes
 * first. The attribute lets the settings system store the comparer as XML.
 */
using System;
using System.Collections;
using System.Configuration;

namespace LanleDor.ArchiveViewer.Data.Sorting
{
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public class LowestToHighestThreatArchiveEntryComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            if (x is ArchiveEntry && y is ArchiveEntry)
            {
                // Comparing x's priority against y's keeps the natural ascending order.
                return ArchiveEntryHelper.GetStatusPriority((x as ArchiveEntry).Status).CompareTo(ArchiveEntryHelper.GetStatusPriority((y as ArchiveEntry).Status));
            }
            else
            {
                // The is checks are also false for null, so a null argument throws here too.
                throw new ArgumentException("Both argument 'x' and argument 'y' must be of type LanleDor.ArchiveViewer.Data.ArchiveEntry.");
            }
        }
    }
}
