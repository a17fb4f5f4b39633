/*
 * Renames an existing email sensor group: GroupName is the current name passed in by the caller,
 * and NewGroupName reads straight from the text box. On OK it checks that a new name was typed,
 * then calls the repository's RenameGroup. A RepositoryException is shown to the user as an input
 * error and the dialog stays open; any other exception goes to ErrorReporting.
 */
using System;
using System.Windows;
using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    public partial class RenameEmailSensorGroupWindow : Window
    {
        public string GroupName { get; private set; }
        /// <summary>
        /// Reads the text box on every get, so callers see whatever is typed at the moment they
        /// ask.
        /// </summary>
        public string NewGroupName { get { return newNameTextBox.Text; } }

        public RenameEmailSensorGroupWindow(string groupName)
        {
            InitializeComponent();

            GroupName = groupName;

            DataContext = this;
        }

        #region Event Handlers

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsValid())
            {
                try
                {
                    RenameGroup();
                    // Reached only if RenameGroup returns without throwing, so a failed rename
                    // never closes the dialog as accepted.
                    DialogResult = true;
                }
                catch(RepositoryException x)
                {
                    WindowExtensions.DisplayInputError(this, x.Message);
                }
                catch (Exception x)
                {
                    ErrorReporting.GetResponse(x);
                }
            }
        }

        #endregion

        #region Private Methods

        private void RenameGroup()
        {
            EmailSensorGroupRepository repository = new EmailSensorGroupRepository();

            repository.RenameGroup(GroupName, newNameTextBox.Text);
        }

        private bool IsValid()
        {
            // Only a null or empty name is rejected here, so a name made only of spaces passes.
            if (string.IsNullOrEmpty(newNameTextBox.Text))
            {
                WindowExtensions.DisplayInputError(this, "A new name for the group must be supplied.");
                return false;
            }

            return true;
        }

        #endregion
    }
}
