/*
 * Sorts archive entries so that a higher ArchiveEntryHelper.GetStatusPriority value of Status
 * comes first. The attribute lets the settings system store the comparer as XML.
 */
using System;
using System.Collections;
using System.Configuration;

namespace LanleDor.ArchiveViewer.Data.Sorting
{
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public class HighestToLowestThreatArchiveEntryComparer: IComparer
    {
        public int Compare(object x, object y)
        {
            if (x is ArchiveEntry && y is ArchiveEntry)
            {
                // Comparing y's priority against x's reverses the natural order, so a
                // higher-priority x gives a negative result and sorts first.
                return ArchiveEntryHelper.GetStatusPriority((y as ArchiveEntry).Status).CompareTo(ArchiveEntryHelper.GetStatusPriority((x as ArchiveEntry).Status));
            }
            else
            {
                // The is checks are also false for null, so a null argument ends up here.
                throw new ArgumentException("Both argument 'x' and argument 'y' must be of type LanleDor.ArchiveViewer.Data.ArchiveEntry.");
            }
        }
    }
}
