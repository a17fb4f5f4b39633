namespace LanleDor.BeltaBex.DAL.Model
{
    /// <summary>
    /// Whether an alert is e-mailed, and to which group of addresses (by name).
    /// </summary>
    public abstract class EmailOptions
    {
        public bool IsEnabled { get; set; }
        public string EmailAddressGroupName { get; set; }
    }
}
