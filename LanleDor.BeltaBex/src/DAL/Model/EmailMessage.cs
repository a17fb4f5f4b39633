using System.Collections.Generic;
using LanleDor.BeltaBex.DAL.Repositories;

namespace LanleDor.BeltaBex.DAL.Model
{
    /// <summary>
    /// A named e-mail message. <see cref="Sensors"/> and <see cref="SensorGroups"/> are read from the
    /// database on each get: the sensors and sensor groups whose options send it.
    /// </summary>
    public class EmailMessage
    {
        public string MessageName { get; set; }
        public bool UseCustomSubject { get; set; }
        public string CustomSubject { get; set; }
        public string MessageBody { get; set; }

        public List<Sensor> Sensors
        {
            get { return new EmailMessageRepository().GetDependentSensors(MessageName); }
        }

        public List<EmailSensorGroup> SensorGroups
        {
            get { return new EmailMessageRepository().GetDependentSensorGroups(MessageName); }
        }
    }
}
