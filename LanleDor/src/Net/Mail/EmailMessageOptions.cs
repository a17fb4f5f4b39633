namespace LanleDor.Net.Mail
{
    /// <summary>
    /// The message sent when an alert starts and the one sent when it ends.
    /// </summary>
    public class EmailMessageOptions
    {
        public DynamicMailMessage ActivatedMessage { get; set; }

        public DynamicMailMessage DeactivatedMessage { get; set; }
    }
}
