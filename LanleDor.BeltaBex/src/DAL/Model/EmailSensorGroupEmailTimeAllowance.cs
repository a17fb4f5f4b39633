namespace LanleDor.BeltaBex.DAL.Model
{
    /// <summary>
    /// A time of one day of the week (0 = Sunday, -1 = none picked) in which e-mails may be sent;
    /// times are "h:mm tt" text.
    /// </summary>
    public class EmailSensorGroupEmailTimeAllowance
    {
        public int EmailSensorGroupEmailTimeAllowanceID { get; set; }
        public string EmailSensorGroupName { get; set; }
        public bool IsEnabled { get; set; }
        public int DayOfWeek { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }

        public override string ToString()
        {
            return (DayOfWeek < 0 ? string.Empty : ((System.DayOfWeek)DayOfWeek).ToString()) + " " + StartTime + " - " + EndTime;
        }
    }
}
