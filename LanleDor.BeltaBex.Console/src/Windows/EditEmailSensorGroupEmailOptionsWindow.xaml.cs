/*
 * Dialog for a sensor group's email alert options: an enabled flag, an address group, and messages
 * to send when an alert is raised and when it is lifted. The available address groups and messages
 * are read from repositories. OK validates the selections, then pushes every source-updating
 * binding to its source and closes with a true result. The caller supplies and reads the options
 * through ConfiguredOptions.
 */
using System.Collections.Generic;
using System.Windows;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for EditEmailSensorGroupEmailOptionsWindow.xaml
    /// </summary>
    public partial class EditEmailSensorGroupEmailOptionsWindow : Window
    {
        public EditEmailSensorGroupEmailOptionsWindow()
        {
            InitializeComponent();

            // The DataContext is set on Loaded, not in the constructor, so a ConfiguredOptions
            // value assigned after construction is in place before bindings first read it; the
            // property has no change notification.
            this.Loaded += (s, e) => this.DataContext = this;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsValid())
            {
                // The options are written only when the dialog is confirmed; Cancel leaves them as they were.
                foreach (var binding in System.Windows.Data.BindingOperations.GetSourceUpdatingBindings(this)) binding.UpdateSource();
                this.DialogResult = true;
            }
        }

        private bool IsValid()
        {
            // The selections are required only when alerts are enabled; a null checkbox state
            // counts as unchecked, and in that case any combination of choices passes.
            if (this.isEnabledCheckBox.IsChecked.GetValueOrDefault(false))
            {
                if (!this.emailAddressGroupComboBox.IsItemSelected())
                {
                    // The checks run in order and return at the first missing selection, so only
                    // one error is shown at a time.
                    this.DisplayInputError("A group of email addresses to send the alert to must be selected.");
                    return false;
                }

                if (!this.onAlertEmailMessageComboBox.IsItemSelected())
                {
                    this.DisplayInputError("A message to send on alert must be selected.");
                    return false;
                }

                if (!this.offAlertEmailMessageComboBox.IsItemSelected())
                {
                    this.DisplayInputError("A message to send when the alert is lifted must be selected.");
                    return false;
                }
            }

            return true;
        }

        #region Properties

        public EmailSensorGroupEmailOptions ConfiguredOptions
        {
            get;
            set;
        }

        #endregion

        #region Available Data Properties

        /// <summary>
        /// Each read creates a repository and queries again, with no caching;
        /// AvailableEmailMessages works the same way.
        /// </summary>
        public List<EmailAddressGroup> AvailableEmailAddressGroups
        {
            get
            {
                EmailAddressGroupRepository repository = new EmailAddressGroupRepository();
                return repository.GetGroups();
            }
        }

        public List<EmailMessage> AvailableEmailMessages
        {
            get
            {
                EmailMessageRepository repository = new EmailMessageRepository();
                return repository.GetMessages();
            }
        }

        #endregion
    }
}
