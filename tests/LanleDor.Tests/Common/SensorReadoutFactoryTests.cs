/*
 * Tests the path from a received sensor data string to a SensorReadout. FormalizeDataString
 * normalises a raw string under DataStringFormalizationParams, and Create parses the formalized
 * string into unit and weather readouts, with an optional display name. Strings from an old unit
 * gain a default ID, and the parameters can override the ID and force an emergency. Create returns
 * null for a string that fails validation. It throws InvalidOperationException for a complete
 * string that only lacks the trailing period formalization adds.
 */
using System;
using LanleDor.Core.Data;
using Xunit;

namespace LanleDor.Tests.Common
{
    public class SensorReadoutFactoryTests
    {
        [Fact]
        public void NewUnitStringIsFormalizedAndParsedIntoItsFields()
        {
            var raw = ";201F431137710A012304240031AB123400";
            // For this new-unit string, formalizing only appends a period, as the first assertion
            // shows.
            var formalized = SensorReadoutFactory.FormalizeDataString(raw, new DataStringFormalizationParams());
            var readout = SensorReadoutFactory.Create(formalized, "Roof");

            Assert.Equal(raw + ".", formalized);
            Assert.Equal("AB1234", readout.UnitReadout.UniqueID);
            Assert.Equal("L75", readout.UnitReadout.Name);
            // A display name passed to Create becomes DisplayName; without one, as in the old-unit
            // test, the readout shows "LanleDor Sensor".
            Assert.Equal("Roof", readout.UnitReadout.DisplayName);
            Assert.Equal(SirenState.Off, readout.UnitReadout.SirenState);
            Assert.Equal(SensorType.Metal, readout.UnitReadout.SensorType);
            Assert.Equal(EmergencyState.None, readout.UnitReadout.EmergencyState);
            Assert.Equal(UnitSettingSwitch.Front, readout.UnitReadout.Setting.Setting);
            Assert.False(readout.UnitReadout.IsOld);
            Assert.Equal(LightningAlert.Warning, readout.WeatherReadout.LightningAlert);
            Assert.Equal(10, readout.WeatherReadout.Ad);
            // Di is a float, so the expected value is written as 3.7f to compare exactly with the
            // parsed float.
            Assert.Equal(3.7f, readout.WeatherReadout.Di);
            Assert.Equal(291, readout.WeatherReadout.Fcc);
            Assert.Equal(3, readout.WeatherReadout.Lhl);
            Assert.Equal(500, readout.WeatherReadout.Energy.Level);
            Assert.Equal(EnergyPolarity.Positive, readout.WeatherReadout.Energy.Polarity);
        }

        [Fact]
        public void OldUnitStringGetsTheDefaultIdAndClearedEmergencyField()
        {
            var formalized = SensorReadoutFactory.FormalizeDataString(
                ";100642112561050010013100", new DataStringFormalizationParams());
            var readout = SensorReadoutFactory.Create(formalized);

            // Formalizing lengthens the old-unit string and writes the default ID TG0000 into it
            // before the period, and the readout is marked IsOld.
            Assert.Equal(";10064211256105001001310000TG000000.", formalized);
            Assert.Equal("TG0000", readout.UnitReadout.UniqueID);
            Assert.True(readout.UnitReadout.IsOld);
            Assert.Equal(LightningAlert.AllClear, readout.WeatherReadout.LightningAlert);
            Assert.Equal("LanleDor Sensor", readout.UnitReadout.DisplayName);
        }

        [Fact]
        public void ForcedEmergencyAndOverrideIdAreWrittenIntoTheString()
        {
            // OverrideUniqueId makes UniqueId replace the ID in the string, and IsInEmergency
            // writes a forced emergency into it, which Create reads back as ForcedAlert.
            var parameters = new DataStringFormalizationParams
            {
                UniqueId = new UniqueId("CD5678"), OverrideUniqueId = true, IsInEmergency = true
            };
            var readout = SensorReadoutFactory.Create(SensorReadoutFactory.FormalizeDataString(
                ";201F431837710A012308240812AB123400", parameters));

            Assert.Equal("CD5678", readout.UnitReadout.UniqueID);
            Assert.Equal(EmergencyState.ForcedAlert, readout.UnitReadout.EmergencyState);
            Assert.Equal(LightningAlert.RedAlert, readout.WeatherReadout.LightningAlert);
            Assert.Equal(SensorSide.Left, readout.UnitReadout.Side);
        }

        [Fact]
        public void MalformedStringsAreRejected()
        {
            // A trailing carriage return, or a first character other than ";", makes the string
            // invalid.
            Assert.False(DataStringParser.IsDataStringValid(";201F431137710A012304240031AB123400\r"));
            Assert.False(DataStringParser.IsDataStringValid("X01F431137710A012304240031AB123400"));
            // This string lacks its last two characters, so Create returns null; the next one is
            // complete but has no period, and Create throws.
            Assert.Null(SensorReadoutFactory.Create(";201F431137710A012304240031AB1234"));
            Assert.Throws<InvalidOperationException>(
                () => SensorReadoutFactory.Create(";201F431137710A012304240031AB123400"));
        }

        [Fact]
        public void TestCodeAtPositionTwentyGivesTheTestStatus()
        {
            // The string is passed already formalized; its test code gives a Failed status in
            // failure mode, and the lightning alert becomes Unknown.
            var readout = SensorReadoutFactory.Create(";201F431137710A01230C243031AB123400.");

            Assert.Equal(TestStatus.Failed, readout.UnitReadout.TestResult.Status);
            Assert.True(readout.UnitReadout.TestResult.IsInFailureMode);
            Assert.Equal(3, readout.UnitReadout.TestResult.DioSetting);
            Assert.Equal(LightningAlert.Unknown, readout.WeatherReadout.LightningAlert);
        }
    }
}
