namespace LanleDor.BeltaBex.DAL.Model
{
    /// <summary>
    /// The e-mail options of a group of sensors, with the messages sent when an alert starts and ends.
    /// </summary>
    public class EmailSensorGroupEmailOptions : EmailOptions
    {
        public string EmailSensorGroupName { get; set; }
        public string OnAlertEmailMessageName { get; set; }
        public string OffAlertEmailMessageName { get; set; }
    }
}
