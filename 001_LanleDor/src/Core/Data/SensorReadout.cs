using System;

namespace LanleDor.Core.Data
{
    /// <summary>
    /// A reading of one sensor: the unit and weather parts parsed from one formalized data string.
    /// </summary>
    public class SensorReadout
    {
        public SensorReadout(WeatherReadout weatherReadout, UnitReadout unitReadout, string dataString)
        {
            WeatherReadout = weatherReadout;
            UnitReadout = unitReadout;
            DataString = dataString;
            ServerTime = DateTime.Now;
        }

        public WeatherReadout WeatherReadout { get; private set; }

        public UnitReadout UnitReadout { get; private set; }

        /// <summary>
        /// The formalized data string the readout was parsed from.
        /// </summary>
        public string DataString { get; private set; }

        /// <summary>
        /// The time at which this machine received the reading.
        /// </summary>
        public DateTime ServerTime { get; private set; }
    } // End Class SensorReadout
} // End Namespace LanleDor.Core.Data
