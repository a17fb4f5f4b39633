namespace LanleDor.Diagnostics
{
    /// <summary>
    /// What the program does after an error, as chosen by the user through the
    /// <see cref="ErrorReporting.ErrorResponder"/>. None means nobody chose.
    /// </summary>
    public enum ErrorResponse
    {
        None,
        Ignore,
        TryResetDevice,
        Terminate
    }
}
