namespace LanleDor.Diagnostics
{
    /// <summary>
    /// How badly an error hinders the user: a Blocker stops the job the user was doing.
    /// </summary>
    public enum UserDamageLevel
    {
        Normal,
        Blocker
    }
}
