using System.Collections.Generic;

namespace LanleDor.Core.Data
{
    /// <summary>
    /// The result of a unit's self-test. The test code shares position 20 of a data string with the
    /// lightning alert code; the codes below are those that are not alert flags.
    /// </summary>
    public class TestResult
    {
        private static readonly IDictionary<char, TestStatus> statuses = new Dictionary<char, TestStatus>
        {
            { '0', TestStatus.None },
            { 'A', TestStatus.InProgress },
            { 'B', TestStatus.Passed },
            { 'C', TestStatus.Failed },
            { 'D', TestStatus.Aborted },
            { 'E', TestStatus.Cleared }
        };

        public TestResult(char code, short dioSetting)
        {
            this.Code = code;
            this.DioSetting = dioSetting;
            this.Status = statuses[code];
        }

        public static bool IsCodeRecognized(char code)
        {
            return statuses.ContainsKey(code);
        }

        public char Code { get; private set; }

        /// <summary>
        /// The DIO digit at position 23; with a failed test it tells which check failed.
        /// </summary>
        public short DioSetting { get; private set; }

        public TestStatus Status { get; private set; }

        public bool IsInFailureMode
        {
            get { return this.Status == TestStatus.Failed; }
        }
    } // End Class TestResult
} // End Namespace LanleDor.Core.Data
