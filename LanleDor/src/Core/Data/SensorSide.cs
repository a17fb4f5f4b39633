namespace LanleDor.Core.Data
{
    /// <summary>
    /// The side a sensor is mounted on, read from position 25 of a data string.
    /// </summary>
    public enum SensorSide
    {
        Unknown,
        Left,
        Right
    } // End Enum SensorSide
} // End Namespace LanleDor.Core.Data
