namespace LanleDor.Diagnostics
{
    /// <summary>
    /// Where in the program an error happened.
    /// </summary>
    public enum ErrorResolutionContext
    {
        Other,
        UI,
        Archiving
    }
}
