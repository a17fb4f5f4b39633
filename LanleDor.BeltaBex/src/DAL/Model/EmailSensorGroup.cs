using System.Collections.Generic;

namespace LanleDor.BeltaBex.DAL.Model
{
    /// <summary>
    /// A named group of sensors whose alerts are e-mailed together. The repository's reads fill in
    /// <see cref="Sensors"/> and <see cref="EmailOptions"/> (null where none are saved).
    /// </summary>
    public class EmailSensorGroup
    {
        public EmailSensorGroup()
        {
            Sensors = new List<Sensor>();
        }

        public string Name { get; set; }
        public List<Sensor> Sensors { get; set; }
        public EmailSensorGroupEmailOptions EmailOptions { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
