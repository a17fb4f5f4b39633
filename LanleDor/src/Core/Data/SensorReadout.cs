using System;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace LanleDor.Core.Data
{
    /// <summary>
    /// A reading of one sensor: the unit and weather parts parsed from one formalized data string.
    /// </summary>
    public class SensorReadout
    {
        /// <summary>
        /// A readout older than this is expired: the same 25 seconds after which the service marks
        /// a sensor's XML file as old data.
        /// </summary>
        public const int ExpirySeconds = 25;

        public SensorReadout(WeatherReadout weatherReadout, UnitReadout unitReadout, string dataString)
        {
            this.WeatherReadout = weatherReadout;
            this.UnitReadout = unitReadout;
            this.DataString = dataString;
            this.ServerTime = DateTime.Now;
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

        public bool IsExpired
        {
            get { return (DateTime.Now - this.ServerTime).TotalSeconds > ExpirySeconds; }
        }

        /// <summary>
        /// The readout as the tokens of a READING packet: the data string, the display name and the
        /// server time. Every other field is parsed again from the data string.
        /// </summary>
        public string[] Tokenize()
        {
            return new[] { this.DataString, this.UnitReadout.DisplayName, this.ServerTime.ToString("o", CultureInfo.InvariantCulture) };
        }

        /// <summary>
        /// Rebuilds a readout from the tokens of <see cref="Tokenize"/>; false when they are not
        /// three, the string is not a valid formalized data string, or the time does not parse.
        /// </summary>
        public static bool TryFromTokens(string[] tokens, out SensorReadout readout)
        {
            readout = null;
            DateTime serverTime;
            if (tokens == null || tokens.Length != 3
                || !DateTime.TryParseExact(tokens[2], "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out serverTime))
            {
                return false;
            }

            try
            {
                readout = SensorReadoutFactory.Create(tokens[0], tokens[1]);
            }
            catch (Exception)
            {
                // An unformalized string or a field the parser refuses.
                return false;
            }

            if (readout != null)
            {
                readout.ServerTime = serverTime;
            }

            return readout != null;
        }

        /// <summary>
        /// The XML document of the sensor's web page file: /loadmovie/thordata with the reading,
        /// localtime (the server time in the current culture, as the old-data marker parses it) and
        /// isdataold. The declaration names the encoding the caller will write the text in.
        /// </summary>
        public string ToXml(Encoding encoding)
        {
            var thordata = new XElement("thordata",
                new XElement("uniqueid", this.UnitReadout.UniqueID),
                new XElement("displayname", this.UnitReadout.DisplayName),
                new XElement("localtime", this.ServerTime.ToString()),
                new XElement("isdataold", this.IsExpired.ToString()),
                new XElement("lightningalert", this.WeatherReadout.LightningAlert.ToString()),
                new XElement("emergencystate", this.UnitReadout.EmergencyState.ToString()),
                new XElement("teststatus", this.UnitReadout.TestResult.Status.ToString()),
                new XElement("ad", this.WeatherReadout.Ad.ToString(CultureInfo.InvariantCulture)),
                new XElement("di", this.WeatherReadout.Di.ToString(CultureInfo.InvariantCulture)),
                new XElement("fcc", this.WeatherReadout.Fcc.ToString(CultureInfo.InvariantCulture)),
                new XElement("lhl", this.WeatherReadout.Lhl.ToString(CultureInfo.InvariantCulture)),
                new XElement("datastring", this.DataString));
            return new XDeclaration("1.0", encoding.WebName, null) + Environment.NewLine
                + new XElement("loadmovie", thordata);
        }
    } // End Class SensorReadout
} // End Namespace LanleDor.Core.Data
