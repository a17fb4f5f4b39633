using System.Net.Mail;

namespace LanleDor.Net.Mail
{
    /// <summary>
    /// A stored alert message. With UseDynamicSubject the sender replaces the subject with one
    /// naming the group, the alert and the time.
    /// </summary>
    public class DynamicMailMessage : MailMessage
    {
        public bool UseDynamicSubject { get; set; }
    }
}
