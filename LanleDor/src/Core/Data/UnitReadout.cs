using System.Collections.Generic;
using System.Text.RegularExpressions;
using LanleDor.Core.Hardware;

namespace LanleDor.Core.Data
{
    /// <summary>
    /// The unit part of a sensor readout.
    /// </summary>
    public class UnitReadout
    {
        public static readonly IDictionary<char, string> UnitNames = new UnitNameDictionary();

        public string UniqueID { get; set; }

        public char Code { get; set; }

        public string Name { get; set; }

        public sbyte Range { get; set; }

        public UnitRevision Revision { get; set; }

        public SensorSide Side { get; set; }

        public UnitSetting Setting { get; set; }

        public SensorType SensorType { get; set; }

        public SirenState SirenState { get; set; }

        public TestResult TestResult { get; set; }

        public EmergencyState EmergencyState { get; set; }

        public bool IsOld { get; set; }

        public bool IsAtMiningSite { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// A display name holds letters, digits, spaces and apostrophes, with at least one letter or digit.
        /// </summary>
        public static bool IsDisplayNameValid(string displayName)
        {
            return displayName != null && Regex.IsMatch(displayName, @"^[A-Za-z0-9' ]*[A-Za-z0-9][A-Za-z0-9' ]*$");
        }
    } // End Class UnitReadout
} // End Namespace LanleDor.Core.Data
