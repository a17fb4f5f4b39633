namespace LanleDor.Core.Data
{
    /// <summary>
    /// The status of a unit's self-test, read from the test code at position 20 of a data string.
    /// </summary>
    public enum TestStatus
    {
        None,
        InProgress,
        Passed,
        Failed,
        Aborted,
        Cleared
    } // End Enum TestStatus
} // End Namespace LanleDor.Core.Data
