namespace LanleDor.Core.Data
{
    /// <summary>
    /// The values that <see cref="SensorReadoutFactory.FormalizeDataString"/> writes into a data string.
    /// </summary>
    public class DataStringFormalizationParams
    {
        public DataStringFormalizationParams()
        {
            this.UniqueId = UniqueId.Default;
        }

        /// <summary>
        /// The ID inserted into a string from an old unit, or into any string when
        /// <see cref="OverrideUniqueId"/> is set.
        /// </summary>
        public UniqueId UniqueId { get; set; }

        public bool OverrideUniqueId { get; set; }

        public bool IsInEmergency { get; set; }
    } // End Class DataStringFormalizationParams
} // End Namespace LanleDor.Core.Data
