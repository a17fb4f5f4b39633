using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;
using Button = System.Windows.Controls.Button;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for EditSensorEmailOptionsWithMessagesWindow.xaml
    /// </summary>
    public partial class EditSensorEmailOptionsWithMessagesWindow : Window
    {
        /// <summary>
        /// Dialog for a sensor's alert emails with start and end messages. DialogResult is set only
        /// when validation passes, so a failed check leaves the window open.
        /// </summary>
        public EditSensorEmailOptionsWithMessagesWindow()
        {
            this.InitializeComponent();
            // The combo boxes bind to the Available properties of this window, so DataContext must
            // be the window itself; it is set once loaded, after the caller has set ConfiguredOptions.
            Loaded += (s, e) => DataContext = this;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsValid())
            {
                // The options are written only when the dialog is confirmed; Cancel leaves them as they were.
                foreach (var binding in System.Windows.Data.BindingOperations.GetSourceUpdatingBindings(this)) binding.UpdateSource();
                DialogResult = true;
            }
        }

        private bool IsValid()
        {
            // When alerts are disabled, nothing is required and empty selections are accepted.
            if (this.isEnabledCheckBox.IsChecked == true)
            {
                if (this.emailAddressGroupComboBox.SelectedItem == null)
                {
                    this.DisplayInputError("A group of email addresses to send the alert to must be selected.");
                    return false;
                }
                // The same message list feeds both combo boxes, so one message may be picked for
                // start and end.
                if (this.onAlertEmailMessageComboBox.SelectedItem == null)
                {
                    this.DisplayInputError("A message to send on alert must be selected.");
                    return false;
                }
                if (this.offAlertEmailMessageComboBox.SelectedItem == null)
                {
                    this.DisplayInputError("A message to send when the alert is lifted must be selected.");
                    return false;
                }
            }
            return true;
        }

        public SensorEmailOptionsWithMessages ConfiguredOptions { get; set; }

        public List<EmailAddressGroup> AvailableEmailAddressGroups
        {
            get
            {
                // Each read builds a repository and queries again; every binding evaluation
                // reloads the list.
                EmailAddressGroupRepository repo = new EmailAddressGroupRepository();

                return repo.GetGroups();
            }
        }

        public List<EmailMessage> AvailableEmailMessages
        {
            get
            {
                EmailMessageRepository repo = new EmailMessageRepository();

                return repo.GetMessages();
            }
        }
    }
}
