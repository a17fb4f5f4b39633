/*
 * Entry point that lets only one console instance run: a named mutex decides whether to build and
 * run the App or just tell the user it is already running. Exceptions escaping the app go to
 * ErrorReporting.
 */
using System;
using System.Threading;
using System.Windows;

using LanleDor.Diagnostics;

namespace LanleDor.BeltaBex.Console
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            try {
                bool isFree;
                using (new Mutex(true, "beltabex_console", out isFree)) {
                    if (isFree) {
                        var app = new App();
                        app.InitializeComponent();
                        app.Run();
                    }
                    else {
                        MessageBox.Show("The BeltaBex console is already running.", "Already Running", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception exception) {
                ErrorReporting.Report(exception);
            }
        }
    }
}
