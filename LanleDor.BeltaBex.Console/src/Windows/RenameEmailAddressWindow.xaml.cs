/*
 * Renames a stored email address: the old string comes from the caller, the new one from the text
 * box, and the repository does the change. Only emptiness is checked here, with no format check;
 * repository rejections surface as an input error message, other failures go to ErrorReporting,
 * and the dialog closes with true only on success.
 */
using System;

using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    public partial class RenameEmailAddressWindow
    {
        public RenameEmailAddressWindow(string addressString)
        {
            InitializeComponent();

            AddressString = addressString;
            DataContext = this;
        }

        public string AddressString { get; private set; }

        public string NewAddressString
        {
            get { return newNameTextBox.Text; }
        }

        void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (IsValid()) {
                try {
                    RenameAddress();
                    DialogResult = true;
                }
                catch (RepositoryException exception) {
                    this.DisplayInputError(exception.Message);
                }
                catch (Exception exception) {
                    ErrorReporting.GetResponse(exception);
                }
            }
        }

        private void RenameAddress()
        {
            new EmailAddressRepository().RenameAddress(AddressString, newNameTextBox.Text);
        }

        private bool IsValid()
        {
            // For example "abc" passes this check even though it is not a valid address format.
            if (string.IsNullOrEmpty(newNameTextBox.Text)) {
                this.DisplayInputError("A new address must be supplied.");
                return false;
            }
            
            return true;
        }
    }
}
