namespace LanleDor.Core.Data
{
    /// <summary>
    /// The emergency state of a unit, read from position 24 of a data string.
    /// </summary>
    public enum EmergencyState
    {
        None,
        UnitAlert,
        ForcedAlert
    } // End Enum EmergencyState
} // End Namespace LanleDor.Core.Data
