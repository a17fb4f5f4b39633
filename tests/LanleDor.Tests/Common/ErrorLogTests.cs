/*
 * Registers a LogFileErrorListener under the name "LogFile" with ErrorReporting and reports one
 * exception. It then checks that the message is in the listener's file and that
 * GetAvailableLogFiles lists exactly that file.
 */
using System;
using System.IO;
using System.Linq;
using LanleDor.Diagnostics;
using LanleDor.IO.Diagnostics;
using Xunit;

namespace LanleDor.Tests.Common
{
    public class ErrorLogTests
    {
        [Fact]
        public void ReportedErrorLandsInTheLogFileThatIsListed()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var path = Path.Combine(folder, "console-exceptions.log");
            // The test never creates the GUID-named folder, so the reads below succeed only if
            // reporting the error creates it.
            ErrorReporting.AddListener("LogFile", new LogFileErrorListener(path));

            ErrorReporting.Report(new InvalidOperationException("reported through ErrorReporting"));

            Assert.Contains("reported through ErrorReporting", File.ReadAllText(path));
            Assert.Equal(new[] { "console-exceptions.log" }, LogFileErrorListener.GetAvailableLogFiles(folder).Select(f => f.Name));
        }
    }
}
