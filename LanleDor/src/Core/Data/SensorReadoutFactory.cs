using System;
using System.Collections.Generic;
using System.Text;
using LanleDor.Core.Extensibility;
using LanleDor.Core.Hardware;

namespace LanleDor.Core.Data
{
    /// <summary>
    /// This class contains a collection of factory methods used to 
    /// create <see cref="SensorReadout"/> instances.
    /// </summary>
    public static class SensorReadoutFactory
    {
        private class PreviousCodes
        {
            private UniqueId uniqueId;
            private char lightningCode;
            private char testCode;

            public PreviousCodes() 
            {
                this.uniqueId = UniqueId.Default;
                this.lightningCode = '0';
                this.testCode = '0';
            }

            public PreviousCodes(UniqueId uniqueId, char lightningCode, char testCode) 
            {
                this.uniqueId = uniqueId;
                this.lightningCode = lightningCode;
                this.testCode = testCode;
            }

            public UniqueId UniqueId
            {
                get { return uniqueId; }
            }

            public char LightningCode
            {
                get { return lightningCode; }
                set { lightningCode = value; }
            }

            public char TestCode
            {
                get { return testCode; }
                set { testCode = value; }
            }
        }

        private static List<PreviousCodes> previousCodesList = new List<PreviousCodes>();

        /// <summary>
        /// Creates a new unit readout instance from the supplied data string.
        /// </summary>
        /// <param name="formalizedDataString">
        /// The formalized data string returned by the sensor.
        /// </param>
        public static SensorReadout Create(string formalizedDataString)
        {
            return SensorReadoutFactory.Create(formalizedDataString, "LanleDor Sensor");
        }

        /// <summary>
        /// Creates a new unit readout instance from the supplied data string.
        /// </summary>
        /// <param name="formalizedDataString">
        /// The formalized data string returned by the sensor.
        /// </param>
        /// <param name="overrideDisplayName">
        /// The display name to use for the sensor readout. This name will override
        /// whatever display name settings the user has.
        /// </param>
        public static SensorReadout Create(
            string formalizedDataString, string overrideDisplayName)
        {
            WeatherReadout weatherReadout = null;
            UnitReadout unitReadout = null;

            // An invalid string gives null, but a valid string that is not yet formalized throws.
            // Callers must pass the input through FormalizeDataString first.
            if (DataStringParser.IsDataStringValid(formalizedDataString))
            {
                if (DataStringParser.IsDataStringFormalized(formalizedDataString))
                {
                    unitReadout = SensorReadoutFactory.CreateUnitReadoutFromDataString(
                        formalizedDataString, overrideDisplayName);
                    weatherReadout = SensorReadoutFactory.CreateWeatherReadingFromDataString(formalizedDataString);
                    return new SensorReadout(weatherReadout, unitReadout, formalizedDataString);
                }
                else
                {
                    throw new InvalidOperationException(string.Format(
                        "The data string {0} must be formalized before processing.", formalizedDataString));
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Processes and returns a standardized data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string.
        /// </param>
        /// <param name="formalizationParams">
        /// The formalization parameters.
        /// </param>
        public static string FormalizeDataString(string dataString,
            DataStringFormalizationParams formalizationParams)
        {
            // IsDataStringFormalized throws on an invalid string, so a raw string must already be
            // 25, 35 or 36 characters long. Any trailing "\n" would make the length invalid before
            // it could be removed.
            if (DataStringParser.IsDataStringFormalized(dataString))
            {
                // Data string is already formalized. Just return it.
                return dataString;
            }
            else
            {
                // Remove the newline character.
                var formalizedString = Strings.Remove(dataString, "\n");

                // Put a '0' at position 19.
                formalizedString = Strings.Replace(formalizedString, '0', 19);

                // If the unit is old or we are overriding the ID for some reason,
                // insert the unique ID value supplied.
                if ((DataStringParser.IsDataStringOld(dataString)) || formalizationParams.OverrideUniqueId)
                {
                    // An old unit is 25 characters and has no ID field; InsertUniqueId extends it
                    // to 35.
                    formalizedString = SensorReadoutFactory.InsertUniqueId(
                        formalizedString, formalizationParams.UniqueId);
                }

                // Replace emergency character with correct char
                if (formalizationParams.IsInEmergency)
                {
                    // Forcing 'F' at position 24 is what ParseEmergencyLevel later reads as
                    // ForcedAlert.
                    formalizedString = Strings.Replace(formalizedString, 'F', 24);
                }
                else if (DataStringParser.IsDataStringOld(dataString))
                {
                    // Old units put other data at position 24, so it is cleared to '0' to avoid a
                    // false alert.
                    formalizedString = Strings.Replace(formalizedString, '0', 24);
                }

                // Append the formalized string character.
                formalizedString += DataStringParser.FormalizedStringChar;

                return formalizedString;
            }
        }

        /// <summary>
        /// Creates a unit readout instance from the supplied data string.
        /// </summary>
        /// <param name="dataString">The data string.</param>
        /// <param name="displayName">The sensor's display name.</param>
        private static UnitReadout CreateUnitReadoutFromDataString(string dataString, string displayName)
        {
            UnitReadout readout = new UnitReadout();
            readout.EmergencyState = DataStringParser.ParseEmergencyLevel(dataString);
            readout.IsAtMiningSite = DataStringParser.IsDataStringFromMiningSite(dataString);
            readout.IsOld = DataStringParser.IsDataStringOld(dataString);
            readout.Code = DataStringParser.ParseCode(dataString);
            // The dictionary indexer throws KeyNotFoundException for a code outside '0' to 'G'.
            readout.Name = UnitReadout.UnitNames[readout.Code];
            readout.Range = DataStringParser.ParseRange(readout.Code,
                DataStringParser.ParseRangeChar(dataString));
            readout.Revision = DataStringParser.ParseRevision(dataString);
            readout.Side = DataStringParser.ParseSensorSide(dataString);
            readout.Setting = DataStringParser.ParseSetting(
                DataStringParser.ParseSettingChar(dataString),
                DataStringParser.ParseSwitch(dataString));
            readout.SensorType = DataStringParser.ParseSensorType(dataString);
            readout.SirenState = DataStringParser.ParseSirenState(dataString);
            readout.TestResult = DataStringParser.ParseTestResult(dataString);
            readout.UniqueID = DataStringParser.ParseUniqueID(dataString);
            readout.DisplayName = displayName;

            return readout;
        }

        /// <summary>
        /// Creates a weather readout instance from the supplied data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string.
        /// </param>
        private static WeatherReadout CreateWeatherReadingFromDataString(string dataString)
        {
            WeatherReadout readout = new WeatherReadout();
            readout.Ad = DataStringParser.ParseAd(dataString);
            readout.Di = DataStringParser.ParseDi(dataString);
            readout.Fcc = DataStringParser.ParseFcc(dataString);
            readout.Energy = new Energy();
            readout.Energy.Level = DataStringParser.ParseEnergyLevel(dataString);
            readout.Energy.Polarity = DataStringParser.ParseEnergyPolarity(dataString);
            readout.FccRate = 0f; // No more FCC rate data is sent from unit.
            readout.Lhl = DataStringParser.ParseLhl(dataString);
            readout.LightningAlert = DataStringParser.ParseLightningAlertLevel(dataString);
            return readout;
        }

        /// <summary>
        /// Creates and returns a new data string which contains the newly inserted
        /// unique unit ID.
        /// </summary>
        /// <param name="dataString">
        /// The data string.
        /// </param>
        /// <param name="uniqueId">
        /// The unique ID value.
        /// </param>
        private static string InsertUniqueId(string dataString, UniqueId uniqueId)
        {
            var newString = new StringBuilder(35);
            if (DataStringParser.IsDataStringOld(dataString))
            {
                // An old string keeps characters 0–24 and then gets "00" at 25–26, the ID, and
                // "00". With a 6-character ID this is 35 characters.
                newString.Append(dataString.Remove(25, dataString.Length - 25));
                newString.Append("00");
                newString.Append(uniqueId);
                newString.Append("00");
            }
            else
            {
                // A newer string keeps characters 0–26, so the revision and build survive, and its
                // ID and tail are replaced with the supplied ID plus "00".
                newString.Append(dataString.Remove(27, dataString.Length - 27));
                newString.Append(uniqueId);
                newString.Append("00");
            }

            return newString.ToString();
        }
    } // End Class SensorReadoutFactory
} // End Namespace LanleDor.Core.Data
