/*
 * Dialog that adds one email address: OK checks the typed text for a valid format and for an
 * existing address with the same value, inserts the bound EmailAddress object, and closes with a
 * true dialog result. Validation failures show an input error and keep the dialog open.
 */
using System;

using LanleDor.Diagnostics;
using LanleDor.Communications.Net;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    public partial class InsertEmailAddressWindow
    {
        public InsertEmailAddressWindow()
        {
            InitializeComponent();
            
            // A fresh object for the form to fill; the caller reads its AddressString after
            // success.
            EmailAddress = new EmailAddress();
            DataContext = this;
        }

        public EmailAddress EmailAddress { get; private set; }

        void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try {
                if (IsValid()) {
                    CreateEmailAddress();
                    // Set only after the insert returns, so a failed insert leaves the dialog
                    // open.
                    DialogResult = true;
                }
            }
            catch (Exception exception) {
                ErrorReporting.GetResponse(exception);
            }
        }

        private bool IsValid()
        {
            if (!NetworkHelper.IsEmailAddressValid(emailAddressTextBox.Text)) {
                this.DisplayInputError("The email address supplied is invalid.");
                return false;
            }
            
            if (new EmailAddressRepository().GetAddress(emailAddressTextBox.Text) != null) {
                this.DisplayInputError("An address with the supplied email address value already exists.");
                return false;
            }
            
            return true;
        }

        private void CreateEmailAddress()
        {
            new EmailAddressRepository().InsertAddress(EmailAddress);
        }
    }
}
