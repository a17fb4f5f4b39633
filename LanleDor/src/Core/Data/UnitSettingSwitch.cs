namespace LanleDor.Core.Data
{
    /// <summary>
    /// The firmware setting of a unit, read from position 12 of a data string.
    /// </summary>
    public enum UnitSettingSwitch
    {
        Front,
        Back
    } // End Enum UnitSettingSwitch
} // End Namespace LanleDor.Core.Data
