namespace LanleDor.BeltaBex.DAL.Model
{
    /// <summary>
    /// A sensor, keyed by its unique ID. <see cref="Repositories.SensorRepository.GetSensor"/> fills in
    /// its e-mail options (null where none are saved); the other reads leave them null.
    /// </summary>
    public class Sensor
    {
        public string UniqueID { get; set; }
        public string DisplayName { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsPrimary { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public bool IsArchivingEnabled { get; set; }

        /// <summary>
        /// "All", "Storm", or null when not chosen.
        /// </summary>
        public string ArchiveThreshold { get; set; }
        public string XmlFolderPath { get; set; }
        public bool UseLiveDataFolderForStormLogging { get; set; }

        public SensorEmailOptionsWithMessages EmergencySensorEmailOptions { get; set; }
        public SensorEmailOptionsWithMessages WarningSensorEmailOptions { get; set; }
        public SensorEmailOptionsWithMessages RedAlertSensorEmailOptions { get; set; }
        public SensorEmailOptions TestPassSensorEmailOptions { get; set; }
        public SensorEmailOptions TestFailSensorEmailOptions { get; set; }
        public SensorEmailOptions DataOldSensorEmailOptions { get; set; }

        public override string ToString()
        {
            return UniqueID + " - " + DisplayName;
        }
    }
}
