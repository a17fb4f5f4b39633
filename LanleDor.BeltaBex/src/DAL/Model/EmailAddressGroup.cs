using System.Collections.Generic;
using LanleDor.BeltaBex.DAL.Repositories;

namespace LanleDor.BeltaBex.DAL.Model
{
    /// <summary>
    /// A named group of e-mail addresses. <see cref="Sensors"/> and <see cref="SensorGroups"/> are
    /// read from the database on each get: the sensors and sensor groups whose options send to it.
    /// </summary>
    public class EmailAddressGroup
    {
        public EmailAddressGroup()
        {
            EmailAddresses = new List<EmailAddress>();
        }

        public string GroupName { get; set; }
        public List<EmailAddress> EmailAddresses { get; set; }

        public List<Sensor> Sensors
        {
            get { return new EmailAddressGroupRepository().GetDependentSensors(GroupName); }
        }

        public List<EmailSensorGroup> SensorGroups
        {
            get { return new EmailAddressGroupRepository().GetDependentSensorGroups(GroupName); }
        }
    }
}
