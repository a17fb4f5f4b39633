/*
 * Collects a name for a new email sensor group, rejects it if it is empty or already taken, and
 * inserts the group through the repository. On OK the focused text box's binding is pushed first,
 * then IsValid runs, then CreateGroup. DialogResult is set to true only after the insert returns,
 * and any exception goes to ErrorReporting with the dialog left open.
 */
using System;
using System.Windows;
using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    public partial class InsertEmailSensorGroupWindow : Window
    {
        public EmailSensorGroup Group { get; private set; }

        public InsertEmailSensorGroupWindow()
        {
            InitializeComponent();

            // Starts as an empty group. This same object is passed to InsertGroup, and callers can
            // read it after the dialog returns true.
            Group = new EmailSensorGroup();

            DataContext = this;
        }

        #region Event Handlers

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Enter presses OK without moving focus, so the focused box's text is written to the model first.
                (System.Windows.Input.Keyboard.FocusedElement as System.Windows.Controls.TextBox)?.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty)?.UpdateSource();
                if (IsValid())
                {
                    CreateGroup();
                    DialogResult = true;
                }
            }
            catch(Exception x)
            {
                ErrorReporting.GetResponse(x);
            }
        }

        #endregion

        #region Private Methods

        private bool IsValid()
        {
            // Only a null or empty name is rejected, so a name made only of spaces gets through
            // this check.
            if (string.IsNullOrEmpty(groupNameTextBox.Text))
            {
                WindowExtensions.DisplayInputError(this, "A name for the group must be supplied.");
                return false;
            }

            // Looks the typed name up in the repository; a null result means no group has that
            // name yet.
            if (new EmailSensorGroupRepository().GetGroup(groupNameTextBox.Text) != null)
            {
                WindowExtensions.DisplayInputError(this, "A group with the supplied name already exists.");
                return false;
            }

            return true;
        }

        private EmailSensorGroup CreateGroup()
        {
            EmailSensorGroupRepository repository = new EmailSensorGroupRepository();

            repository.InsertGroup(Group);

            return Group;
        }

        #endregion
    }
}
