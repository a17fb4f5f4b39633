namespace LanleDor.Core.Data
{
    /// <summary>
    /// The sensor's housing, read from position 26 of a data string when position 25 is '3'.
    /// </summary>
    public enum SensorType
    {
        Unknown,
        Pvc,
        Metal
    } // End Enum SensorType
} // End Namespace LanleDor.Core.Data
