using System;
using System.Configuration;
using LanleDor.IO;

namespace LanleDor.ArchiveViewer.Data.Filtering
{
    /// <summary>
    /// Provides filtering support for archive entry collections.
    /// </summary>
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public sealed class ArchiveEntryFilter : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Encompasses what is considered a full day range of time values.
        /// </summary>
        public static readonly TimeSpan TimeFloor = new TimeSpan(0, 0, 0), TimeCeiling = new TimeSpan(23, 59, 59);

        /// <summary>
        /// The family of ArchiveEntry.Status values available as filter options.
        /// </summary>
        public static readonly string[] SelectableStatuses = new string[] { "No Test", "All Clear", "Caution", "Warning", "Red Alert", "Testing", "Test Passed", "Test Failed - C", "Test Failed - D", "Test Failed - E", "Test Failed - F", "Unknown" };

        /// <summary>
        /// Gets or sets the lowest permissible ArchiveEntry.AD value.
        /// </summary>
        public int MinimumAd { get; set; } = 0;

        /// <summary>
        /// Gets or sets the highest permissible ArchiveEntry.AD value.
        /// </summary>
        public int MaximumAd { get; set; } = 10;

        /// <summary>
        /// Gets or sets the lowest permissible ArchiveEntry.DI value.
        /// </summary>
        public double MinimumDi { get; set; } = 0.0;

        /// <summary>
        /// Gets or sets the highest permissible ArchiveEntry.DI value.
        /// </summary>
        public double MaximumDi { get; set; } = 9.9;

        /// <summary>
        /// Gets or sets the lowest permissible ArchiveEntry.FCC value.
        /// </summary>
        public int MinimumFcc { get; set; } = 0;

        /// <summary>
        /// Gets or sets the highest permissible ArchiveEntry.FCC value.
        /// </summary>
        public int MaximumFcc { get; set; } = 9999;

        /// <summary>
        /// Gets or sets the lowest permissible ArchiveEntry.LHL value.
        /// </summary>
        public int MinimumLhl { get; set; } = 0;

        /// <summary>
        /// Gets or sets the highest permissible ArchiveEntry.LHL value.
        /// </summary>
        public int MaximumLhl { get; set; } = 9;

        /// <summary>
        /// Gets or sets the lowest permissible ArchiveEntry.Energy value.
        /// </summary>
        public int MinimumEnergy { get; set; } = -99999;

        /// <summary>
        /// Gets or sets the highest permissible ArchiveEntry.Energy value.
        /// </summary>
        public int MaximumEnergy { get; set; } = 99999;

        /// <summary>
        /// Gets or sets the oldest permissible ArchiveEntry.Time value.
        /// </summary>
        public TimeSpan MinimumTime { get; set; } = TimeFloor;

        /// <summary>
        /// Gets or sets the most recent permissible ArchiveEntry.Time value.
        /// </summary>
        public TimeSpan MaximumTime { get; set; } = TimeCeiling;

        /// <summary>
        /// Gets or sets the ArchiveEntry.Status values allowed by the filter.
        /// </summary>
        public string[] Statuses { get; set; } = SelectableStatuses;
    }
}
