/*
 * Startup for the WPF console: before the framework's normal startup it wires up error reporting,
 * publishes a shared data-directory path in the AppDomain, and applies database migrations. Any
 * exception in those steps is shown in a message box, and the application shuts down instead of
 * continuing. After startup, unhandled UI exceptions are routed to the registered error responder.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;

using LanleDor.Diagnostics;
using LanleDor.IO.Diagnostics;
using LanleDor.Net.Mail.Diagnostics;
using LanleDor.BeltaBex.DAL.Migrations;
using LanleDor.UI.Diagnostics;

namespace LanleDor.BeltaBex.Console
{
    public partial class App
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The steps run in sequence, and base.OnStartup, which raises the Startup event, is
            // reached only if all three succeed.
            try {
                RegisterErrorListeners();
                ConfigureAppDomainVariables();
                MigrationHelper.RunRequiredMigrations();
                base.OnStartup(e);
            }
            catch (Exception exception) {
                MessageBox.Show(exception.Message, "Application Initialization Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
            }
        }

        private void RegisterErrorListeners()
        {
            // The log lives under the machine-wide common application data folder, not a per-user
            // one.
            ErrorReporting.AddListener("LogFile", new LogFileErrorListener(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"LanleDor\BeltaBex\console-exceptions.log")));
            ErrorReporting.ErrorReportSubmissionProvider = new SmtpErrorReportSubmissionProvider();
            ErrorReporting.ErrorResponder = new WindowErrorResponder();
            // Exceptions escaping UI event handlers after startup go to the registered responder;
            // the console goes on unless the user's response is Terminate.
            DispatcherUnhandledException += (sender, e) => {
                e.Handled = ErrorReporting.GetResponse(e.Exception, true) != ErrorResponse.Terminate;
            };
        }

        private static void ConfigureAppDomainVariables()
        {
            AppDomain.CurrentDomain.SetData("|ProgramDataDirectory|", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"LanleDor\BeltaBex"));
        }
    }
}
