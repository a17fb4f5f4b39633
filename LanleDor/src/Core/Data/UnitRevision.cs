namespace LanleDor.Core.Data
{
    /// <summary>
    /// The firmware revision of a unit.
    /// </summary>
    public class UnitRevision
    {
        public UnitRevision(byte major, string minor, string build)
        {
            this.Major = major;
            this.Minor = minor;
            this.Build = build;
        }

        public byte Major { get; private set; }

        public string Minor { get; private set; }

        public string Build { get; private set; }
    } // End Class UnitRevision
} // End Namespace LanleDor.Core.Data
