/*
 * Asks for a new name for an existing email address group and passes the rename to the repository.
 * Validation only requires a non-empty new name. A RepositoryException's message is shown as an
 * input error so the user can correct the name, while any other exception goes to general error
 * reporting. DialogResult becomes true only after RenameGroup returns.
 */
using System;
using System.Windows;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.BeltaBex.DAL;
using LanleDor.Diagnostics;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for RenameEmailAddressGroupWindow.xaml
    /// </summary>
    public partial class RenameEmailAddressGroupWindow : Window
    {
        public string GroupName { get; private set; }
        public string NewGroupName
        {
            // Read live from the text box rather than stored, so it reflects the box's contents at
            // the time of the call.
            get { return newNameTextBox.Text; }
        }

        public RenameEmailAddressGroupWindow(string groupName)
        {
            InitializeComponent();

            GroupName = groupName;
            DataContext = this;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsValid())
            {
                try
                {
                    RenameGroup();

                    DialogResult = true;
                }
                catch (RepositoryException ex)
                {
                    this.DisplayInputError(ex.Message);
                }
                catch (Exception ex)
                {
                    ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
                }
            }
        }

        #region methods

        private void RenameGroup()
        {
            EmailAddressGroupRepository emailAddressGroupRepository =
                new EmailAddressGroupRepository();

            emailAddressGroupRepository.RenameGroup(GroupName, newNameTextBox.Text);
        }

        private bool IsValid()
        {
            if (string.IsNullOrEmpty(newNameTextBox.Text))
            {
                this.DisplayInputError("A new name for the group must be supplied.");
                return false;
            }

            return true;
        }

        #endregion
    }
}
