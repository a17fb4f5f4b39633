using System;
using System.Windows;
using LanleDor.Core;
using LanleDor.Diagnostics;

namespace LanleDor.UI.Diagnostics
{
    /// <summary>
    /// Lets the user describe a problem and sends it through
    /// <see cref="ErrorReporting.ErrorReportSubmissionProvider"/>. The description is the report's
    /// summary.
    /// </summary>
    public partial class CustomErrorReportWindow : Window
    {
        public CustomErrorReportWindow()
        {
            InitializeComponent();
        }

        private void sendButton_Click(object sender, RoutedEventArgs e)
        {
            var report = new ProblemReport(new Exception(this.descriptionTextBox.Text))
            {
                Contact = this.contactTextBox.Text
            };

            ErrorReporting.ErrorReportSubmissionProvider.Submit(report);
            this.DialogResult = true;
        }
    }
}
