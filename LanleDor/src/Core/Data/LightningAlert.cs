namespace LanleDor.Core.Data
{
    /// <summary>
    /// The lightning alert level, read from position 20 of a data string. The values are the
    /// single-bit flags that the unit sends, so a higher value is a more severe alert.
    /// </summary>
    public enum LightningAlert
    {
        Unknown = 0,
        AllClear = 1,
        Caution = 2,
        Warning = 4,
        RedAlert = 8
    } // End Enum LightningAlert
} // End Namespace LanleDor.Core.Data
