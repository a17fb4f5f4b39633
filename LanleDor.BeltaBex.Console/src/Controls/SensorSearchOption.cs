/*
 * Two search fields: the display name or the unique ID.
 */
namespace LanleDor.BeltaBex.Console.Controls
{
    public enum SensorSearchOption
    {
        DisplayName,
        UniqueID
    }
}
