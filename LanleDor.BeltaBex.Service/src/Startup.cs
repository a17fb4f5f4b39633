using LanleDor.Diagnostics;
using LanleDor.IO;
using LanleDor.IO.Diagnostics;
using LanleDor.BeltaBex.DAL.Migrations;
using System;
using System.IO;
using Environment = System.Environment;

namespace LanleDor.BeltaBex.Service
{
    public static class Startup
    {
        /// <summary>
        /// Registers error listeners that will log error information to file.
        /// </summary>
        public static void RegisterErrorListeners()
        {
            // Registers under the name "LogFile" a listener that writes to service-exceptions.log
            // inside the machine-wide application data folder, using a Windows-style relative
            // path.
            ErrorReporting.AddListener("LogFile",
                new LogFileErrorListener(Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    @"LanleDor\BeltaBex\service-exceptions.log"))
            );
        }

        /// <summary>
        /// Configures application-wide variables such as |ProgramDataDirectory|
        /// </summary>
        public static void ConfigureAppDomainVariables()
        {
            // Stores the data folder on the current AppDomain so other code can read it with
            // GetData and this exact key, pipes included.
            AppDomain.CurrentDomain.SetData("|ProgramDataDirectory|",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"LanleDor\BeltaBex"));

            // Makes relative paths resolve against the executable's folder rather than the
            // directory the process was launched from.
            Directory.SetCurrentDirectory(
                Path.GetDirectoryName(FileHelper.ExePath));
        }

        /// <summary>
        /// Exposes the migration step alongside the other startup steps by passing the call
        /// straight to MigrationHelper.
        /// </summary>
        public static void RunRequiredMigrations()
        {
            MigrationHelper.RunRequiredMigrations();
        }
    }
}
