namespace LanleDor.BeltaBex.DAL.Model
{
    /// <summary>
    /// The e-mail options of one alert kind of one sensor.
    /// </summary>
    public class SensorEmailOptions : EmailOptions
    {
        public string SensorUniqueID { get; set; }
    }
}
