namespace LanleDor.BeltaBex.Core.IO
{
    /// <summary>
    /// When the console checks for an update.
    /// </summary>
    public enum UpdateCheckOption
    {
        NoUpdate,
        UpdateAtHour,
        UpdateAtStartup
    }
}
