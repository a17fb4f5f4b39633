/*
 * Checks that settings written by BeltaBexConfiguration.Save come back unchanged. A new instance
 * reads them back through Load, and the archive viewer's own configuration class reads the archive
 * folder from the same beltabex.ini. The file sits in the Folder supplied by the TempProgramData
 * base class.
 */
using System;
using System.IO;
using LanleDor.BeltaBex.Core.IO;
using LanleDor.BeltaBex.Core.Media;
using LanleDor.Core.Data;
using LanleDor.UI.Media;
using Xunit;
using ViewerConfiguration = LanleDor.ArchiveViewer.Configuration.BeltaBexConfiguration;

namespace LanleDor.Tests.BeltaBexCore
{
    public class SettingsTests : TempProgramData
    {
        public SettingsTests() : base(false) { }

        [Fact]
        public void SavedSettingsAreLoadedByANewInstanceAndByTheArchiveViewer()
        {
            // The values include a password holding "=" and "|", a sound path with a comma and a
            // space, a null ID and lists with more than one entry, and each must come back
            // unchanged through Save and Load.
            var saved = new BeltaBexConfiguration
            {
                ArchiveFolderPath = @"C:\Archive",
                MainPassword = "a=b|c",
                DataReceiveMethod = DataReceptionMethod.UdpPacket,
                UpdateCheckOption = UpdateCheckOption.NoUpdate,
                FtpServerPort = 2121,
                IsUsingXmlToFtp = true,
                GpsiUniqueID = null,
                ForwardAddresses = { "10.0.0.1:5000", "10.0.0.2:5000" },
                FtpSensorList = { "TG0001" },
                WarningSoundParams = new AlertSound { Alert = LightningAlert.Warning, IsEnabled = true, RepeatCount = 3, SoundFileUri = new Uri(Path.Combine(Path.GetTempPath(), "warn, 1.wav")) },
                SoundTimeAllowance = new SoundTimeAllowance { StartHour = 8, EndHour = 17, Days = { DayOfWeek.Monday, DayOfWeek.Friday } }
            };
            saved.Save();

            var loaded = new BeltaBexConfiguration();
            loaded.Load();
            Assert.Equal(@"C:\Archive", loaded.ArchiveFolderPath);
            Assert.Equal("a=b|c", loaded.MainPassword);
            Assert.Equal(DataReceptionMethod.UdpPacket, loaded.DataReceiveMethod);
            Assert.Equal(UpdateCheckOption.NoUpdate, loaded.UpdateCheckOption);
            Assert.Equal(2121, loaded.FtpServerPort);
            Assert.True(loaded.IsUsingXmlToFtp);
            // A null GpsiUniqueID is read back as the empty string, not as null.
            Assert.Equal(string.Empty, loaded.GpsiUniqueID);
            Assert.Equal(saved.ForwardAddresses, loaded.ForwardAddresses);
            Assert.Equal(new[] { "TG0001" }, loaded.FtpSensorList);
            Assert.Equal(LightningAlert.Warning, loaded.WarningSoundParams.Alert);
            Assert.Equal(saved.WarningSoundParams.SoundFileUri, loaded.WarningSoundParams.SoundFileUri);
            // Joining the three values checks them in a single assertion; RepeatIndefinitely was
            // never set on the saved instance and must read back false.
            Assert.Equal("True 3 False", string.Join(" ", loaded.WarningSoundParams.IsEnabled, loaded.WarningSoundParams.RepeatCount, loaded.WarningSoundParams.RepeatIndefinitely));
            // RedAlertSoundParams was not set before saving, so this checks the loaded defaults:
            // no sound file, with the alert kind still RedAlert.
            Assert.Null(loaded.RedAlertSoundParams.SoundFileUri);
            Assert.Equal(LightningAlert.RedAlert, loaded.RedAlertSoundParams.Alert);
            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Friday }, loaded.SoundTimeAllowance.Days);
            Assert.Equal(17, loaded.SoundTimeAllowance.EndHour);

            var viewer = new ViewerConfiguration();
            // The viewer is given the file path explicitly and exposes the folder under a
            // different property name, ArchiveFolder.
            viewer.Load(Path.Combine(Folder, "beltabex.ini"));
            Assert.Equal(@"C:\Archive", viewer.ArchiveFolder);
            // Backslashes are turned into the platform separator before the suffix check, so the
            // comparison holds whichever separator DefaultConfigurationPath uses.
            Assert.EndsWith(Path.Combine("LanleDor", "BeltaBex", "beltabex.ini"), viewer.DefaultConfigurationPath.Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}
