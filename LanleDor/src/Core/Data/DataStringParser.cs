using System;
using System.Globalization;
using LanleDor.Core.Hardware;
using LanleDor.Diagnostics;

namespace LanleDor.Core.Data
{
    /// <summary>
    /// This class contains methods used to parse a data string.
    /// </summary>
    public static class DataStringParser
    {
        /// <summary>
        /// The ASCII character used to denote the string is "formalized."
        /// </summary>
        public const string FormalizedStringChar = ".";

        #region Methods

        /// <summary>
        /// Parses the sensors range value from a data string.
        /// </summary>
        /// <param name="code">
        /// The sensor's code.
        /// </param>
        /// <param name="rangeChar">
        /// The ASCII character that represents the sensor's range.
        /// </param>
        /// <returns></returns>
        public static sbyte ParseRange(char code, char rangeChar)
        {
            // Range is a radius in the units the sensor reports; -1 means no range is set or the
            // character is unknown. The same range character maps to different values depending on
            // the unit code, so the code must be parsed first.
            sbyte range;

            switch (code)
            {
                // Codes '0' to '5' accept range characters '0' to '3' only. For example, code '2'
                // with range '3' yields 15.
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                    switch (rangeChar)
                    {
                        case '0':
                            range = -1;
                            break;
                        case '1':
                            range = 10;
                            break;
                        case '2':
                            range = 12;
                            break;
                        case '3':
                            range = 15;
                            break;
                        default:
                            // An unknown character is logged rather than thrown, so one bad field
                            // does not stop the rest of the readout being parsed.
                            ErrorReporting.Report(new ArgumentOutOfRangeException("rangeChar",
                               "Unknown range encountered. Range character " + rangeChar +
                               " not valid."));

                            range = -1;
                            break;
                    }
                break;

                // Codes '6', '8' and ':' add a fourth step, '4' giving 10, which sits out of order
                // between 8 and 12.
                case '6':
                case '8':
                case ':':
                    switch (rangeChar)
                    {
                        case '0':
                            range = -1;
                            break;
                        case '1':
                            range = 8;
                            break;
                        case '2':
                            range = 12;
                            break;
                        case '3':
                            range = 15;
                            break;
                        case '4':
                            range = 10;
                            break;
                        default:
                            ErrorReporting.Report(new ArgumentOutOfRangeException("rangeChar",
                               "Unknown range encountered. Range character " + rangeChar +
                               " not valid."));

                            range = -1;
                            break;
                    }
                    break;

                // Code '9' has its own shorter scale. Here '4' gives 6, so it does not continue
                // the 4, 8, 10 sequence.
                case '9':
                    switch (rangeChar)
                    {
                        case '0':
                            range = -1;
                            break;
                        case '1':
                            range = 4;
                            break;
                        case '2':
                            range = 8;
                            break;
                        case '3':
                            range = 10;
                            break;
                        case '4':
                            range = 6;
                            break;
                        default:
                            ErrorReporting.Report(new ArgumentOutOfRangeException("rangeChar",
                               "Unknown range encountered. Range character " + rangeChar +
                               " not valid."));

                            range = -1;
                            break;
                    }
                    break;

                // Every other code, including '7' and all codes above ':', uses the seven-step
                // scale from '1' (4) to '6' (15).
                default:
                    switch (rangeChar)
                    {
                        case '0':
                            range = -1;
                            break;
                        case '1':
                            range = 4;
                            break;
                        case '2':
                            range = 6;
                            break;
                        case '3':
                            range = 8;
                            break;
                        case '4':
                            range = 10;
                            break;
                        case '5':
                            range = 12;
                            break;
                        case '6':
                            range = 15;
                            break;
                        default:
                            ErrorReporting.Report(new ArgumentOutOfRangeException("rangeChar",
                               "Unknown range encountered. Range character " + rangeChar +
                               " not valid."));

                            range = -1;
                            break;
                    }

                    break;
            }

            return range;
        }

        /// <summary>
        /// Parses the sensor's range character from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        /// <returns></returns>
        public static char ParseRangeChar(string dataString)
        {
            // Every positional accessor indexes the fixed-width layout directly. A string shorter
            // than the index throws IndexOutOfRangeException, which is why callers validate first.
            return dataString[22];
        }

        /// <summary>
        /// Parses the siren state from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        /// <returns></returns>
        public static SirenState ParseSirenState(string dataString)
        {
            // '0' means the unit has no siren, while '1' means a siren is present and off.
            switch (dataString[8])
            {
                case '1':
                    return SirenState.Off;
                case '0':
                    return SirenState.NotAvailable;
                case '8':
                    return SirenState.On;
                default:
                    return SirenState.Unknown;
            }
        }

        /// <summary>
        /// Parses the sensor's setting character from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        /// <returns></returns>
        public static char ParseSettingChar(string dataString)
        {
            return dataString[12];
        }

        /// <summary>
        /// Parses the sensor's switch character from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        /// <returns></returns>
        public static char ParseSwitch(string dataString)
        {
            return dataString[21];
        }

        /// <summary>
        /// Parses the sensor's code from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        /// <returns></returns>
        public static char ParseCode(string dataString)
        {
            return dataString[11];
        }

        /// <summary>
        /// Parses the sensor's setting from the data string.
        /// </summary>
        /// <param name="settingChar">
        /// The ASCII character used to denote the sensor's installed 
        /// firmware setting.
        /// </param>
        /// <param name="switchChar">
        /// The ASCII character used to denote the sensor's physically-
        /// installed switch setting.
        /// </param>
        /// <returns></returns>
        public static UnitSetting ParseSetting(char settingChar, char switchChar)
        {
            // If the switch character is not a digit, TryParse leaves switchValue at 0.
            var switchValue = (byte)0;
            UnitSettingSwitch setting;

            // Only '2' selects Back. Any other character, including one that is not recognized,
            // falls back to Front.
            switch (settingChar)
            {
                case '2':
                    setting = UnitSettingSwitch.Back;
                    break;
                default:
                    setting = UnitSettingSwitch.Front;
                    break;
            }

            byte.TryParse(switchChar.ToString(), NumberStyles.Integer,
                CultureInfo.InvariantCulture, out switchValue);

            return new UnitSetting(setting, switchValue);
        }

        /// <summary>
        /// Parses the sensor's revision from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        public static UnitRevision ParseRevision(string dataString)
        {
            byte major;
            // The major revision shares position 1 with the age character, so a value of 'F' does
            // not parse and leaves major at 0.
            byte.TryParse(dataString.Substring(1, 1), NumberStyles.Integer,
                CultureInfo.InvariantCulture, out major);

            // Minor and build overlap: build is positions 25–26 and minor is position 26 alone.
            // For example, "31" gives build "31" and minor "1". Positions 25 and 26 are also read
            // as sensor side and type.
            var minor = dataString.Substring(26, 1);                        // Minor revision
            var build = dataString.Substring(25, 2);                        // Build revision

            return new UnitRevision(major, minor, build);
        }

        /// <summary>
        /// Parses the sensor's test result from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        public static TestResult ParseTestResult(string dataString)
        {
            TestResult result;
            // Position 20 is shared with the lightning alert code, so the test result and the
            // alert level are read from the same character.
            var code = dataString[20];
            var dioSetting = (short)0;

            short.TryParse(dataString[23].ToString(), NumberStyles.Integer,
                CultureInfo.InvariantCulture, out dioSetting);

            // An unrecognized code is stored as '0' instead of being rejected, so a readout is
            // always produced.
            if (TestResult.IsCodeRecognized(code))
            {
                result = new TestResult(code, dioSetting);
            }
            else
            {
                //
                // If the test result code is unknown just use the code '0'.
                //
                result = new TestResult('0', dioSetting);
            }

            return result;
        }

        /// <summary>
        /// Parses the sensor's unique ID from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        public static UniqueId ParseUniqueID(string dataString)
        {
            // Just return NULL if the data string is too short to carry a unique ID.

            if (dataString.Length > 26)
            {
                // For a valid string this needs at least 33 characters. With Length of 27 to 32,
                // Substring throws ArgumentOutOfRangeException, but valid lengths are 25, 35 or
                // 36, so only the 25-character form returns null.
                return new UniqueId(dataString.Substring(27, UniqueId.Length));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Parses the sensor's emergency state from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        /// <returns></returns>
        public static EmergencyState ParseEmergencyLevel(string dataString)
        {
            var emergencyCharVal = '\0';

            // A formalized string has already had position 24 rewritten, so its emergency
            // character is trusted even when the unit is old.
            if (!DataStringParser.IsDataStringOld(dataString) || DataStringParser.IsDataStringFormalized(dataString))
            {
                // '8' is a unit-raised alert and 'F' is the forced value written during
                // formalization when IsInEmergency is set.
                emergencyCharVal = dataString[24];

                switch (emergencyCharVal)
                {
                    case '8':
                        return EmergencyState.UnitAlert;
                    case 'F':
                        return EmergencyState.ForcedAlert;
                    default:
                        return EmergencyState.None;
                }
            }

            // An old, unformalized string has no emergency field at position 24.
            return EmergencyState.None;
        }

        /// <summary>
        /// Determines from the age character whether the supplied data string
        /// comes from an old sensor model.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        public static bool IsDataStringOld(string dataString)
        {
            // Position 1 is the age character; '0' or '1' marks an old unit.
            var ageChar = dataString[1];

            switch (ageChar)
            {
                case '0':
                case '1':
                    return true;
                case '2':
                case 'F':
                    return false;
                default:
                    // Any other age character throws instead of guessing, so every caller of this
                    // method can throw ArgumentException.
                    throw new ArgumentException(string.Format(
                        "The age character {0} is unknown.", ageChar));
            }
        }

        /// <summary>
        /// Determines whether the supplied data string is coming from a
        /// sensor at a mining site.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        public static bool IsDataStringFromMiningSite(string dataString)
        {
            // Old units are never treated as mining-site units, whatever their code.
            if (DataStringParser.IsDataStringOld(dataString))
            {
                return false;
            }
            else
            {
                switch (DataStringParser.ParseCode(dataString))
                {
                    // These codes match the mining and Digi models in UnitNameDictionary.
                    case '?':
                    case 'E':
                    case 'F':
                    case 'G':
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Indicates whether the supplied data string is well-formed.
        /// </summary>
        /// <param name="value">
        /// The data string returned by the sensor.
        /// </param>
        public static bool IsDataStringValid(string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value))
                {
                    return false;
                }

                // Only three lengths are accepted: 25 for a raw string with no ID, 35 for one
                // carrying a 6-character ID at 27–32, and 36 for that form plus the trailing '.'.
                // The other checks are case-insensitive, but ';' and '.' have no case, so case
                // makes no difference to them.
                switch (value.Length)
                {
                    case 25:
                        return value.StartsWith(";",
                            true, CultureInfo.InvariantCulture);
                    case 35:
                        return value.StartsWith(";",
                            true, CultureInfo.InvariantCulture) &&
                                UniqueId.IsValid(value.Substring(27, UniqueId.Length));
                    case 36:
                        return value.StartsWith(";",
                            true, CultureInfo.InvariantCulture) &&
                                UniqueId.IsValid(value.Substring(27, UniqueId.Length)) &&
                                    value.EndsWith(".", true, CultureInfo.InvariantCulture);
                    default:
                        return false;
                }
            }
            catch
            {
                // Any exception thrown by UniqueId.IsValid is reported as invalid rather than
                // propagated.
                return false;
            }
        }

        /// <summary>
        /// Indicates whether the supplied data string is formalized.
        /// </summary>
        /// <param name="dataString"></param>
        public static bool IsDataStringFormalized(string dataString)
        {
            // This throws on invalid input instead of returning false, so callers must validate
            // first or be ready to catch ArgumentException.
            if (IsDataStringValid(dataString))
            {
                return dataString.EndsWith(
                    FormalizedStringChar, true, CultureInfo.InvariantCulture);
            }
            else
            {
                throw new ArgumentException(string.Format(
                    "The data string value {0} is invalid.", dataString));
            }
        }

        /// <summary>
        /// Parses the AD value from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        public static byte ParseAd(string dataString)
        {
            var ad = (byte)0;

            // Read in ASCII characters 13 and 14 as the ad value. 
            byte.TryParse(dataString.Substring(13, 2), NumberStyles.HexNumber,
                CultureInfo.InvariantCulture, out ad);

            return ad;
        }

        /// <summary>
        /// Parses the DI value from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        public static float ParseDi(string dataString)
        {
            // Two digits become one decimal place; for example, '3' and '7' become 3.7. The
            // invariant culture keeps '.' as the decimal separator.
            var chars = new char[]{ dataString[9], '.', dataString[10] };
            var di = (float)0;

            float.TryParse(new string(chars), NumberStyles.Float,
                CultureInfo.InvariantCulture, out di);

            return di;
        }

        /// <summary>
        /// Parses the Flash cycle counter from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        public static short ParseFcc(string dataString)
        {
            var fcc = (short)0;

            // Four hex digits are parsed into a signed short, and values of 8000 and above
            // overflow Int16.MaxValue, so TryParse fails and returns 0.
            short.TryParse(dataString.Substring(15, 4), NumberStyles.HexNumber,
               CultureInfo.InvariantCulture, out fcc);

            return fcc;
        }

        /// <summary>
        /// Parses the LHL value from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        public static byte ParseLhl(string dataString)
        {
            var lhl = (byte)0;

            // The value is a single decimal digit, 0 to 9; anything else gives 0.
            byte.TryParse(new string(dataString[6], 1), NumberStyles.Integer,
                CultureInfo.InvariantCulture, out lhl);

            return lhl;
        }

        /// <summary>
        /// Parses the sensor's energy value from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        public static short ParseEnergyLevel(string dataString)
        {
            var value = (short)0;

            // Convert data string bytes 3-6 into a signed 16-bit int.
            short.TryParse(dataString.Substring(2, 4), System.Globalization.NumberStyles.HexNumber,
                CultureInfo.InvariantCulture, out value);

            return value;
        }

        /// <summary>
        /// Parses the sensor's energy polarity from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        public static EnergyPolarity ParseEnergyPolarity(string dataString)
        {
            // Only '1' is positive, so every other character, including unexpected ones, counts as
            // negative.
            if (dataString[7] == '1')
            {
                return EnergyPolarity.Positive;
            }
            else
            {
                return EnergyPolarity.Negative;
            }
        }

        /// <summary>
        /// Parses the sensor's lightning alert level from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        public static LightningAlert ParseLightningAlertLevel(string dataString)
        {
            var alertLevel = LightningAlert.Unknown;
            var alertCode = dataString[20];

            // These codes are single-bit flags 1, 2, 4 and 8. Any combination or other value stays
            // Unknown.
            switch (alertCode)
            {
                case '1':
                    alertLevel = LightningAlert.AllClear;
                    break;
                case '2':
                    alertLevel = LightningAlert.Caution;
                    break;
                case '4':
                    alertLevel = LightningAlert.Warning;
                    break;
                case '8':
                    alertLevel = LightningAlert.RedAlert;
                    break;
            }

            return alertLevel;
        }

        /// <summary>
        /// Parses the sensor type value from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        public static SensorType ParseSensorType(string dataString)
        {
            var sensorType = SensorType.Unknown;

            // Sensor type is defined only when position 25 is '3'. In that case the side parser,
            // which reads the same position, returns Unknown.
            if (dataString[25] == '3')
            {
                switch (dataString[26])
                {
                    case '0':
                        sensorType = SensorType.Pvc;
                        break;
                    case '1':
                        sensorType = SensorType.Metal;
                        break;
                }
            }

            return sensorType;
        }

        /// <summary>
        /// Parses the sensor side value from the data string.
        /// </summary>
        /// <param name="dataString">
        /// The data string returned by the sensor. Should be validated 
        /// prior to sending it to this method.
        /// </param>
        public static SensorSide ParseSensorSide(string dataString)
        {
            var side = SensorSide.Unknown;

            // A '1' or '2' here also means ParseSensorType returns Unknown, because both parsers
            // read position 25.
            switch (dataString[25])
            {
                case '1':
                    side = SensorSide.Left;
                    break;
                case '2':
                    side = SensorSide.Right;
                    break;
            }

            return side;
        }
        #endregion Methods
    } // End Class DataStringParser
} // End Namespace LanleDor.Core.Data
