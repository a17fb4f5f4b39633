/*
 * Exercises the group and e-mail data layer over two sensors that the constructor inserts. The
 * first test covers archive, audio-alert and e-mail sensor groups: membership, lookups of missing
 * groups, renames that must not collide, and deletes. The second test shows that address groups
 * and messages refuse deletion while any sensor options or sensor-group options name them, and
 * that renames carry into group membership. The third test stores and edits time allowances per
 * sensor and per group.
 */
using System;
using System.Linq;
using LanleDor.BeltaBex.DAL;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using Xunit;

namespace LanleDor.Tests.BeltaBexCore
{
    public class GroupTests : TempProgramData
    {
        public GroupTests()
        {
            // Both sensors exist before any test runs, so groups and options can refer to their
            // IDs.
            new SensorRepository().InsertSensor(new Sensor { UniqueID = "TG0001" });
            new SensorRepository().InsertSensor(new Sensor { UniqueID = "TG0002" });
        }

        [Fact]
        public void SensorGroupsAreNamedRenamedFilledAndDeleted()
        {
            var archive = new ArchiveGroupRepository();
            var audio = new AudioAlertGroupRepository();
            var email = new EmailSensorGroupRepository();
            archive.InsertGroup(new ArchiveGroup { GroupName = "A" });
            archive.InsertGroup(new ArchiveGroup { GroupName = "B" });
            // An audio group may share the archive group's name A, because each kind keeps its own
            // names.
            audio.InsertGroup(new AudioAlertGroup { GroupName = "A" });
            email.InsertGroup(new EmailSensorGroup { Name = "A" });
            new ArchiveGroupSensorsRepository().AddSensorToGroup("TG0002", "A");
            new ArchiveGroupSensorsRepository().AddSensorToGroup("TG0001", "A");
            new AudioAlertGroupSensorsRepository().AddSensorToGroup("TG0001", "A");
            new EmailSensorGroupSensorRepository().AddSensorToGroup("TG0002", "A");
            // Removing TG0002 leaves archive group A with only TG0001, even though TG0002 was
            // added first.
            new ArchiveGroupSensorsRepository().RemoveSensorFromGroup("TG0002", "A");

            Assert.Equal(new[] { "TG0001" }, archive.GetGroup("A").Sensors.Select(s => s.UniqueID));
            Assert.Equal(new[] { "TG0001" }, audio.GetGroups().Single().Sensors.Select(s => s.UniqueID));
            Assert.Equal(new[] { "TG0002" }, new EmailSensorGroupSensorRepository().GetSensorsInGroup("A").Select(s => s.UniqueID));
            // B exists only as an archive group, so the audio lookup returns an empty list rather
            // than throwing.
            Assert.Empty(new AudioAlertGroupSensorsRepository().GetSensorsInGroup("B"));
            // A missing group comes back as null, not as an exception.
            Assert.Null(archive.GetGroup("C"));

            // Renaming onto an existing name (B) and renaming a group that does not exist (C) both
            // throw RepositoryException.
            Assert.Throws<RepositoryException>(() => archive.RenameGroup("A", "B"));
            Assert.Throws<RepositoryException>(() => email.RenameGroup("C", "D"));
            archive.RenameGroup("A", "C");
            email.RenameGroup("A", "E");
            Assert.Equal(new[] { "B", "C" }, archive.GetGroups().Select(g => g.GroupName));
            // The renamed e-mail group keeps its member TG0002.
            Assert.Equal(new[] { "TG0002" }, email.GetGroup("E").Sensors.Select(s => s.UniqueID));

            archive.DeleteGroup("C");
            audio.DeleteGroup("A");
            email.DeleteGroup("E");
            // Deleting a group removes only that group, so the audio and e-mail kinds end up
            // empty.
            Assert.Equal(new[] { "B" }, archive.GetGroups().Select(g => g.GroupName));
            Assert.Empty(audio.GetGroups());
            Assert.Empty(email.GetGroups());
        }

        [Fact]
        public void AddressGroupsAndMessagesInUseCannotBeDeleted()
        {
            var addresses = new EmailAddressRepository();
            var groups = new EmailAddressGroupRepository();
            var messages = new EmailMessageRepository();
            addresses.InsertAddress(new EmailAddress { AddressString = "a@example.com" });
            addresses.InsertAddress(new EmailAddress { AddressString = "b@example.com" });
            groups.InsertGroup(new EmailAddressGroup { GroupName = "Staff" });
            groups.InsertGroup(new EmailAddressGroup { GroupName = "Other" });
            new EmailAddressGroupAddressesRepository().AddAddressToGroup("a@example.com", "Staff");
            new EmailAddressGroupAddressesRepository().AddAddressToGroup("b@example.com", "Staff");
            // The second address is taken out of Staff again, leaving Staff with one member.
            new EmailAddressGroupAddressesRepository().RemoveAddressFromGroup("b@example.com", "Staff");
            messages.InsertMessage(new EmailMessage { MessageName = "On", MessageBody = "x" });
            // Update replaces the message it finds by name, this time with a custom subject.
            messages.UpdateMessage(new EmailMessage { MessageName = "On", UseCustomSubject = true, CustomSubject = "Alert", MessageBody = "Storm near" });
            // The Warning options for TG0001 name Staff and message On; the Site group's options
            // name Other and On, so each of these has a user.
            new WarningSensorEmailOptionsRepository().InsertOptions(new SensorEmailOptionsWithMessages { SensorUniqueID = "TG0001", IsEnabled = true, EmailAddressGroupName = "Staff", OnAlertEmailMessageName = "On" });
            new EmailSensorGroupRepository().InsertGroup(new EmailSensorGroup { Name = "Site" });
            new EmailSensorGroupRepository().SaveOptions(new EmailSensorGroupEmailOptions { EmailSensorGroupName = "Site", IsEnabled = true, EmailAddressGroupName = "Other", OnAlertEmailMessageName = "On" });

            Assert.Equal(new[] { "a@example.com" }, groups.GetGroup("Staff").EmailAddresses.Select(a => a.AddressString));
            Assert.Equal("Alert|Storm near", messages.GetMessage("On").CustomSubject + "|" + messages.GetMessage("On").MessageBody);
            Assert.Equal("Other|On", new EmailSensorGroupRepository().GetGroup("Site").EmailOptions.EmailAddressGroupName + "|" + new EmailSensorGroupRepository().GetGroup("Site").EmailOptions.OnAlertEmailMessageName);
            // The reverse lookups list who uses each item: Staff is used by sensor TG0001, and
            // Other and On are used by sensor group Site.
            Assert.Equal(new[] { "TG0001" }, groups.GetGroup("Staff").Sensors.Select(s => s.UniqueID));
            Assert.Equal(new[] { "Site" }, groups.GetGroup("Other").SensorGroups.Select(g => g.Name));
            Assert.Equal(new[] { "Site" }, messages.GetMessage("On").SensorGroups.Select(g => g.Name));
            // A rename onto a name already in use throws, including a message renamed to its own
            // name.
            Assert.Throws<RepositoryException>(() => addresses.RenameAddress("a@example.com", "b@example.com"));
            Assert.Throws<RepositoryException>(() => groups.RenameGroup("Staff", "Other"));
            Assert.Throws<RepositoryException>(() => messages.RenameMessage("On", "On"));
            // While an item is referenced, deleting it throws EmailOptionDependencyException.
            Assert.Throws<EmailOptionDependencyException>(() => groups.DeleteGroup("Staff"));
            Assert.Throws<EmailOptionDependencyException>(() => groups.DeleteGroup("Other"));
            Assert.Throws<EmailOptionDependencyException>(() => messages.DeleteMessage("On"));

            // Once no options point at them, they go, and a deleted address leaves its groups.
            new WarningSensorEmailOptionsRepository().UpdateOptions(new SensorEmailOptionsWithMessages { SensorUniqueID = "TG0001" });
            // Clearing the sensor's options frees Staff, but On is still named by Site's options,
            // so deleting it still throws.
            Assert.Throws<EmailOptionDependencyException>(() => messages.DeleteMessage("On"));
            // Deleting Site removes the last references to Other and On.
            new EmailSensorGroupRepository().DeleteGroup("Site");
            addresses.RenameAddress("a@example.com", "c@example.com");
            groups.RenameGroup("Staff", "Crew");
            addresses.DeleteAddress("b@example.com");
            // The renamed address appears under the renamed group. The deleted address, which had
            // already left Staff, is absent.
            Assert.Equal(new[] { "c@example.com" }, groups.GetGroups().Single(g => g.GroupName == "Crew").EmailAddresses.Select(a => a.AddressString));
            groups.DeleteGroup("Crew");
            messages.DeleteMessage("On");
            // Other remains because only Staff, now renamed Crew, was deleted; the address
            // outlives its group.
            Assert.Equal(new[] { "Other" }, groups.GetGroups().Select(g => g.GroupName));
            Assert.Empty(messages.GetMessages());
            Assert.Equal(new[] { "c@example.com" }, addresses.GetAddresses().Select(a => a.AddressString));
        }

        [Fact]
        public void TimeAllowancesAreKeptBySensorAndByGroup()
        {
            var bySensor = new SensorEmailTimeAllowancesRepository();
            var byGroup = new EmailSensorGroupEmailTimeAllowancesRepository();
            new EmailSensorGroupRepository().InsertGroup(new EmailSensorGroup { Name = "Site" });
            // DayOfWeek is a number, and the times are stored as the given 12-hour strings.
            bySensor.Insert(new SensorEmailTimeAllowance { SensorUniqueID = "TG0001", IsEnabled = true, DayOfWeek = 1, StartTime = "8:00 AM", EndTime = "5:00 PM" });
            bySensor.Insert(new SensorEmailTimeAllowance { SensorUniqueID = "TG0002", DayOfWeek = 2 });
            byGroup.Insert(new EmailSensorGroupEmailTimeAllowance { EmailSensorGroupName = "Site", IsEnabled = true, DayOfWeek = 0, StartTime = "12:00 AM", EndTime = "11:45 PM" });

            SensorEmailTimeAllowance allowance = bySensor.SelectByUniqueID("TG0001").Single();
            // string.Join writes the bool as True, giving one string to compare.
            Assert.Equal("True 1 8:00 AM 5:00 PM", string.Join(" ", allowance.IsEnabled, allowance.DayOfWeek, allowance.StartTime, allowance.EndTime));
            allowance.DayOfWeek = 6;
            allowance.IsEnabled = false;
            // Update finds the row by its ID and overwrites DayOfWeek and IsEnabled.
            bySensor.Update(allowance);
            Assert.Equal(6, bySensor.Select(allowance.SensorEmailTimeAllowanceID).DayOfWeek);
            Assert.False(bySensor.Select(allowance.SensorEmailTimeAllowanceID).IsEnabled);
            // Delete returns the number of rows removed: 1 the first time, and 0 once the row is
            // gone.
            Assert.Equal(1, bySensor.Delete(allowance.SensorEmailTimeAllowanceID));
            Assert.Equal(0, bySensor.Delete(allowance.SensorEmailTimeAllowanceID));
            Assert.Empty(bySensor.SelectByUniqueID("TG0001"));

            EmailSensorGroupEmailTimeAllowance forGroup = byGroup.SelectByGroupName("Site").Single();
            forGroup.EndTime = "6:00 PM";
            byGroup.Update(forGroup);
            Assert.Equal("Site 6:00 PM", byGroup.Select(forGroup.EmailSensorGroupEmailTimeAllowanceID).EmailSensorGroupName + " " + byGroup.Select(forGroup.EmailSensorGroupEmailTimeAllowanceID).EndTime);
            new EmailSensorGroupRepository().DeleteGroup("Site");
            // Deleting the group also removed its allowance, so deleting that allowance by ID now
            // affects no rows.
            Assert.Equal(0, byGroup.Delete(forGroup.EmailSensorGroupEmailTimeAllowanceID));
        }
    }
}
