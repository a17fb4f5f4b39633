namespace LanleDor.BeltaBex.DAL.Model
{
    /// <summary>
    /// Sensor e-mail options that also name the messages sent when the alert starts and ends.
    /// </summary>
    public class SensorEmailOptionsWithMessages : SensorEmailOptions
    {
        public string OnAlertEmailMessageName { get; set; }
        public string OffAlertEmailMessageName { get; set; }
    }
}
