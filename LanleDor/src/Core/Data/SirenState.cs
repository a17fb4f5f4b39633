namespace LanleDor.Core.Data
{
    /// <summary>
    /// The state of a unit's siren, read from position 8 of a data string.
    /// </summary>
    public enum SirenState
    {
        Unknown,
        Off,
        NotAvailable,
        On
    } // End Enum SirenState
} // End Namespace LanleDor.Core.Data
