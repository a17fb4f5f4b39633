/*
 * Dialog that edits an existing email address found by its string. The address is loaded once on
 * first access and cached, so the form edits and OK saves the same instance; OK closes with true
 * only if the update succeeds.
 */
using System;

using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;

namespace LanleDor.BeltaBex.Console.Windows
{
    public partial class UpdateEmailAddressWindow
    {
        private EmailAddress emailAddress;

        public UpdateEmailAddressWindow(string addressString)
        {
            InitializeComponent();
            
            EmailAddressString = addressString;
            DataContext = this;
        }

        public string EmailAddressString { get; private set; }

        public EmailAddress EmailAddress
        {
            get
            {
                // Loaded on the first get; each later get returns this cached object without
                // another lookup.
                if (emailAddress == null) {
                    var repository = new EmailAddressRepository();
                    emailAddress = repository.GetAddress(EmailAddressString);
                }
                return emailAddress;
            }
        }

        void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try {
                UpdateEmailAddress();
                DialogResult = true;
            }
            catch (Exception exception) {
                ErrorReporting.GetResponse(exception);
            }
        }

        private void UpdateEmailAddress()
        {
            new EmailAddressRepository().UpdateAddress(EmailAddress);
        }
    }
}
