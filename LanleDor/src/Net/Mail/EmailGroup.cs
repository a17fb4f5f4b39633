using System;
using System.Collections.Generic;
using System.Linq;

namespace LanleDor.Net.Mail
{
    /// <summary>
    /// Recipients of alert e-mails: their messages per alert, keyed by alert name, and the times
    /// of the week in which they may be sent.
    /// </summary>
    public class EmailGroup
    {
        private readonly DaySpan[] dailyAllowances;

        public EmailGroup(string name)
            : this(name, null)
        {
        }

        public EmailGroup(string name, DaySpan[] dailyAllowances)
        {
            this.Name = name;
            this.dailyAllowances = dailyAllowances;
            this.MessageOptions = new Dictionary<string, EmailMessageOptions>();
        }

        public string Name { get; private set; }

        public IDictionary<string, EmailMessageOptions> MessageOptions { get; private set; }

        /// <summary>
        /// The options of the alert whose message was sent last, or null when no alert is active.
        /// </summary>
        public EmailMessageOptions ActiveMessageOptions { get; set; }

        /// <summary>
        /// True when now lies in one of the group's day spans, or when the group has none.
        /// </summary>
        public bool IsCurrentTimeOKToSendEmail()
        {
            DateTime now = DateTime.Now;
            return this.dailyAllowances == null || this.dailyAllowances.Length == 0 || this.dailyAllowances.Any(d => d.Contains(now));
        }
    }
}
