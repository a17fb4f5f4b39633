/*
 * String constants for alert message options, each value equal to its own member name.
 */
namespace LanleDor.BeltaBex.Service.Mail.Alerts
{
    public static class AlertMessageOptionKeys
    {
        public const string RedAlert = "RedAlert";
        public const string Warning = "Warning";
        public const string Emergency = "Emergency";

        public const string DataOld = "DataOld";

        public const string TestFailed = "TestFailed";
        public const string TestPassed = "TestPassed";
    }
}
