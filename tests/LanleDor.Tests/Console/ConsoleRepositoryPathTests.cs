using System.Linq;
using LanleDor.BeltaBex.DAL;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.Tests.BeltaBexCore;
using Xunit;

namespace LanleDor.Tests.Console
{
    /// <summary>
    /// The repository calls the console's EmailMessagesWindow (delete) and InsertSensorWindow
    /// (test-passed options) make.
    /// </summary>
    public class ConsoleRepositoryPathTests : TempProgramData
    {
        public ConsoleRepositoryPathTests()
        {
            new SensorRepository().InsertSensor(new Sensor { UniqueID = "TC0001" });
            new EmailAddressGroupRepository().InsertGroup(new EmailAddressGroup { GroupName = "Staff" });
        }

        [Fact]
        public void DeletingAMessageInUseIsRefusedThenDeletesOnlyTheMessage()
        {
            var messages = new EmailMessageRepository();
            messages.InsertMessage(new EmailMessage { MessageName = "Storm", MessageBody = "x" });
            new ArchiveGroupRepository().InsertGroup(new ArchiveGroup { GroupName = "Storm" });
            new WarningSensorEmailOptionsRepository().InsertOptions(new SensorEmailOptionsWithMessages { SensorUniqueID = "TC0001", OnAlertEmailMessageName = "Storm" });

            Assert.Throws<EmailOptionDependencyException>(() => messages.DeleteMessage("Storm"));
            Assert.NotNull(messages.GetMessage("Storm"));

            new WarningSensorEmailOptionsRepository().UpdateOptions(new SensorEmailOptionsWithMessages { SensorUniqueID = "TC0001" });
            messages.DeleteMessage("Storm");
            Assert.Empty(messages.GetMessages());
            Assert.NotNull(new ArchiveGroupRepository().GetGroup("Storm"));
        }

        [Fact]
        public void ANewSensorsTestPassedOptionsAreReadBackAsTestPassed()
        {
            new TestPassSensorEmailOptionsRepository().InsertOptions(new SensorEmailOptions { SensorUniqueID = "TC0001", IsEnabled = true, EmailAddressGroupName = "Staff" });

            Sensor read = new SensorRepository().GetSensor("TC0001");
            Assert.Equal("True Staff", read.TestPassSensorEmailOptions.IsEnabled + " " + read.TestPassSensorEmailOptions.EmailAddressGroupName);
            Assert.Null(read.TestFailSensorEmailOptions);
        }
    }
}
