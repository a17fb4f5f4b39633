using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace LanleDor.UI.Windows
{
    /// <summary>
    /// Shows the program's version, licence key, account and links to its change log and to the
    /// documents that ship with it (paths relative to the program's folder).
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            this.Documents = new Dictionary<string, string>();
        }

        public string ProductKey { get; set; }

        public string AccountID { get; set; }

        public string ChangeLogURL { get; set; }

        /// <summary>
        /// Document titles and their paths.
        /// </summary>
        public Dictionary<string, string> Documents { get; private set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The properties are set after the constructor, so the bindings start only now.
            this.versionTextBlock.Text = "Version " + LanleDor.IO.Environment.ProductVersion;
            this.DataContext = this;
        }

        private void changeLogHyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
        }

        private void documentHyperlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (string)((Hyperlink)sender).Tag));
        }
    }
}
