/*
 * A modal dialog for entering a forward address. OK closes it with a true result only when the
 * address box holds text that Uri.CheckHostName accepts as a host name.
 */
using LanleDor.UI;
using System;
using System.Windows;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for NewForwardAddressWindow.xaml
    /// </summary>
    public partial class NewForwardAddressWindow : Window
    {
        public NewForwardAddressWindow()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsValid())
            {
                this.DialogResult = true;
            }
        }

        private bool IsValid()
        {
            // CheckHostName returns Unknown for empty text and for anything that is neither a DNS
            // name nor an IP address, so such input keeps the dialog open and shows an error.
            if ((Uri.CheckHostName(addressTextBox.Text)) == UriHostNameType.Unknown )
            {
                this.DisplayInputError("The host name entered is not recognized as a valid host name.");
                return false;
            }

            return true;
        }

        public string Address { get; set; }
    }
}
