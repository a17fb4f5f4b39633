namespace LanleDor.BeltaBex.Service.Communications
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using LanleDor;
    using LanleDor.Core.Data;
    using LanleDor.Core.Hardware;
    using LanleDor.BeltaBex.DAL.Model;

    /// <summary>
    /// Holds a history of previous sensor readouts and is used to construct new readouts from partial data strings while eliminating redundancy.
    /// </summary>
    public sealed class SensorReadingCache
    {
        #region Private Fields

        /// <summary>
        /// The sensor list is walked on every lookup, so changes to it show in later readouts.
        /// </summary>
        private readonly IEnumerable<Sensor> sensors;
        private readonly List<string> uniqueIDsInForcedEmergency = new List<string>();

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of <see cref="SensorReadingCache"/>.
        /// </summary>
        public SensorReadingCache(IEnumerable<Sensor> sensors)
        {
            this.sensors = sensors;
        }

        #endregion

        #region Properties

        /// <summary>
        /// True while any sensor is in forced emergency, not per sensor.
        /// </summary>
        public bool IsEmergencyForced => this.uniqueIDsInForcedEmergency.Count > 0;

        #endregion

        #region Public Methods

        public SensorReadout Process(string dataString)
        {
            return this.Process(dataString, null);
        }

        public SensorReadout Process(string dataString, string overrideUniqueID)
        {
            string parsedUniqueID;
            string parsedDisplayName;
            Sensor parsedSensor;

            DataStringFormalizationParams formalizationParams =
                new DataStringFormalizationParams();

            // The override is the primary sensor's ID; when it is used the ID parsed from the
            // string is ignored.
            if (overrideUniqueID != null)
                parsedUniqueID = overrideUniqueID;
            else
            {
                parsedUniqueID = DataStringParser.ParseUniqueID(dataString);
                // Strings without an ID fall back to TG0000.
                if (parsedUniqueID == null)
                    parsedUniqueID = "TG0000";
            }

            parsedSensor = this.sensors
                .SingleOrDefault(sensor => sensor.UniqueID == parsedUniqueID);

            // An ID that matches no configured sensor gets the display name LanleDor Sensor.
            parsedDisplayName = "LanleDor Sensor";

            if (parsedSensor != null)
                parsedDisplayName = parsedSensor.DisplayName;

            formalizationParams.UniqueId = new UniqueId(parsedUniqueID);
            formalizationParams.IsInEmergency =
                this.uniqueIDsInForcedEmergency.Contains(parsedUniqueID);
            // Is there an override UniqueID
            formalizationParams.OverrideUniqueId = (overrideUniqueID != null);

            return SensorReadoutFactory.Create(SensorReadoutFactory.FormalizeDataString(dataString, formalizationParams), parsedDisplayName);
        }

        /// <summary>
        /// Sets or clears the forced emergency state of the sensor with the given unique ID.
        /// </summary>
        public void SetEmergencyState(string uniqueID, bool isEmergency)
        {
            // Adding checks for duplicates, so each ID appears in the list at most once.
            if (isEmergency)
            {
                if (!this.uniqueIDsInForcedEmergency.Contains(uniqueID))
                    this.uniqueIDsInForcedEmergency.Add(uniqueID);
            }
            else
                this.uniqueIDsInForcedEmergency.Remove(uniqueID);
        }

        /// <summary>
        /// Sets or clears the forced emergency state of every sensor.
        /// </summary>
        public void SetEmergencyStateForAll(bool isEmergency)
        {
            if (isEmergency)
            {
                // Only this branch takes the lock; the other methods read and change the list
                // without it.
                lock (this.uniqueIDsInForcedEmergency)
                {
                    foreach (var sensor in this.sensors)
                    {
                        if (!this.uniqueIDsInForcedEmergency.Contains(sensor.UniqueID))
                            this.uniqueIDsInForcedEmergency.Add(sensor.UniqueID);
                    }
                }
            }
            else
                this.uniqueIDsInForcedEmergency.Clear();
        }

        #endregion
    }
}
