/*
 * Exercises the sensor data layer. Migrations are run twice at the same time and once more later
 * without harm. A sensor's fields and six kinds of e-mail options are then saved, read back,
 * updated and deleted, together with the rules for the primary sensor and for disabling sensors.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LanleDor.BeltaBex.DAL;
using LanleDor.BeltaBex.DAL.Migrations;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using Xunit;

namespace LanleDor.Tests.BeltaBexCore
{
    public class DalTests : TempProgramData
    {
        public DalTests() : base(false) { }

        private static void AddSensor(string id, bool primary = false)
        {
            // The coordinates 35.5 and -80.25 are exact in binary, so the read-back Longitude can
            // be compared with Equal.
            new SensorRepository().InsertSensor(new Sensor { UniqueID = id, DisplayName = "S " + id, IsEnabled = true, IsPrimary = primary, Latitude = 35.5, Longitude = -80.25, IsArchivingEnabled = true, ArchiveThreshold = "Storm", UseLiveDataFolderForStormLogging = true });
        }

        [Fact]
        public void MigrationsCreateTheSchemaOnceEvenWhenTwoProgramsStartTogether()
        {
            // Two migration runs race on separate threads. A third run after a sensor exists must
            // leave exactly that one sensor in place.
            Task.WaitAll(Task.Run(() => MigrationHelper.RunRequiredMigrations()), Task.Run(() => MigrationHelper.RunRequiredMigrations()));
            AddSensor("TG0001");
            MigrationHelper.RunRequiredMigrations();

            Assert.Equal("TG0001", new SensorRepository().GetSensors().Single().UniqueID);
        }

        [Fact]
        public void SensorIsSavedWithItsOptionsAndDisabledByLicenceRules()
        {
            MigrationHelper.RunRequiredMigrations();
            var sensors = new SensorRepository();
            new EmailAddressGroupRepository().InsertGroup(new EmailAddressGroup { GroupName = "Staff" });
            new EmailMessageRepository().InsertMessage(new EmailMessage { MessageName = "On", MessageBody = "Storm" });
            AddSensor("TG0001");
            AddSensor("TG0002", true);
            AddSensor("TG0003");
            // A second insert with an existing UniqueID throws; ThrowsAny accepts whatever
            // exception type the store raises.
            Assert.ThrowsAny<Exception>(() => AddSensor("TG0003"));

            // As the insert window saves them: three kinds with messages, the test and data-old kinds without.
            var emergency = new SensorEmailOptionsWithMessages { SensorUniqueID = "TG0002", IsEnabled = true, EmailAddressGroupName = "Staff", OnAlertEmailMessageName = "On", OffAlertEmailMessageName = "On" };
            // These values are read back after the update below turns IsEnabled off, which shows
            // the update kept the group and both message names.
            new EmergencySensorEmailOptionsRepository().InsertOptions(emergency);
            new WarningSensorEmailOptionsRepository().InsertOptions(new SensorEmailOptionsWithMessages { SensorUniqueID = "TG0002" });
            new RedAlertSensorEmailOptionsRepository().InsertOptions(new SensorEmailOptionsWithMessages { SensorUniqueID = "TG0002" });
            new TestPassSensorEmailOptionsRepository().InsertOptions(new SensorEmailOptions { SensorUniqueID = "TG0002", IsEnabled = true, EmailAddressGroupName = "Staff" });
            new TestFailSensorEmailOptionsRepository().InsertOptions(new SensorEmailOptions { SensorUniqueID = "TG0002" });
            emergency.IsEnabled = false;
            new EmergencySensorEmailOptionsRepository().UpdateOptions(emergency);
            // These options are inserted enabled with no group, then updated with a group but with
            // IsEnabled left false. The read-back has the group and IsEnabled false, so Update
            // writes every field rather than merging.
            new DataOldSensorEmailOptionsRepository().InsertOptions(new SensorEmailOptions { SensorUniqueID = "TG0002", IsEnabled = true });
            new DataOldSensorEmailOptionsRepository().UpdateOptions(new SensorEmailOptions { SensorUniqueID = "TG0002", EmailAddressGroupName = "Staff" });

            Sensor read = sensors.GetSensor("TG0002");
            Assert.Equal(new[] { "S TG0002", "Storm" }, new[] { read.DisplayName, read.ArchiveThreshold });
            Assert.Equal(-80.25, read.Longitude);
            Assert.False(read.EmergencySensorEmailOptions.IsEnabled);
            Assert.Equal("Staff|On|On", read.EmergencySensorEmailOptions.EmailAddressGroupName + "|" + read.EmergencySensorEmailOptions.OnAlertEmailMessageName + "|" + read.EmergencySensorEmailOptions.OffAlertEmailMessageName);
            // The Warning options were inserted with only the sensor ID, so their group reads back
            // as null.
            Assert.Null(read.WarningSensorEmailOptions.EmailAddressGroupName);
            Assert.NotNull(read.RedAlertSensorEmailOptions);
            Assert.True(read.TestPassSensorEmailOptions.IsEnabled);
            Assert.NotNull(read.TestFailSensorEmailOptions);
            Assert.Equal("Staff", read.DataOldSensorEmailOptions.EmailAddressGroupName);
            Assert.False(read.DataOldSensorEmailOptions.IsEnabled);
            // A sensor with no inserted options reads them back as null, and an unknown ID gives a
            // null sensor.
            Assert.Null(sensors.GetSensor("TG0001").EmergencySensorEmailOptions);
            Assert.Null(sensors.GetSensor("XX0000"));
            Assert.Equal("TG0002", sensors.GetPrimarySensor().UniqueID);

            read.DisplayName = "Renamed";
            read.IsPrimary = false;
            sensors.UpdateSensor(read);
            // TG0002 was the only primary sensor, so updating it with IsPrimary false leaves none.
            Assert.Null(sensors.GetPrimarySensor());
            sensors.DisableAllBut("TG0003");
            // DisableAllBut leaves only the named sensor enabled.
            Assert.Equal(new[] { "TG0003" }, sensors.GetSensors().Where(s => s.IsEnabled).Select(s => s.UniqueID));
            read.IsEnabled = true;
            sensors.UpdateSensor(read);
            Sensor first = sensors.GetSensor("TG0001");
            first.IsEnabled = true;
            sensors.UpdateSensor(first);
            // With TG0001 and TG0002 enabled again, DisableAllButFirst keeps TG0001, which is
            // first both by insertion and by ID.
            sensors.DisableAllButFirst();
            Assert.Equal(new[] { "TG0001" }, sensors.GetSensors().Where(s => s.IsEnabled).Select(s => s.UniqueID));

            sensors.DeleteSensor("TG0002");
            Assert.Equal(2, sensors.GetSensors().Count);
            AddSensor("TG0002");
            // Adding the deleted ID again finds no options, so deleting a sensor also removed its
            // e-mail options.
            Assert.Null(sensors.GetSensor("TG0002").EmergencySensorEmailOptions);
        }
    }
}
