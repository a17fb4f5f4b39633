/*
 * Two sort keys: by display name or by unique ID.
 */
namespace LanleDor.BeltaBex.Console.Controls
{
    public enum SortOption
    {
        DisplayName,
        UniqueId
    }
}
