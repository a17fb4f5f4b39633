namespace LanleDor.Core.Data
{
    /// <summary>
    /// The polarity of an energy reading, read from position 7 of a data string.
    /// </summary>
    public enum EnergyPolarity
    {
        Positive,
        Negative
    } // End Enum EnergyPolarity
} // End Namespace LanleDor.Core.Data
