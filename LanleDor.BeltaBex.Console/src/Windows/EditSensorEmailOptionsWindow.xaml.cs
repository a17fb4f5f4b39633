/*
 * Edits a sensor's email alert options in a dialog whose controls bind to the window itself. OK
 * validates the input, then pushes pending binding values to their sources and closes with
 * DialogResult true.
 */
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
    /// Interaction logic for EditSensorEmailOptionsWindow.xaml
    /// </summary>
    public partial class EditSensorEmailOptionsWindow : Window
    {
        public EditSensorEmailOptionsWindow()
        {
            this.InitializeComponent();
            // The data context is assigned once the window has loaded, so ConfiguredOptions set by
            // the caller after construction is already in place when bindings first read it.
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
            // IsChecked is nullable, so comparing with true treats an indeterminate box as
            // unchecked; a disabled alert needs no group.
            if (this.isEnabledCheckBox.IsChecked == true && this.emailAddressGroupComboBox.SelectedItem == null)
            {
                this.DisplayInputError("A group of email addresses to send the alert to must be selected.");
                return false;
            }
            return true;
        }

        public SensorEmailOptions ConfiguredOptions { get; set; }

        public List<EmailAddressGroup> AvailableEmailAddressGroups
        {
            // Each read creates a repository and queries the groups again; nothing is cached.
            get 
            {
                EmailAddressGroupRepository repo = new EmailAddressGroupRepository();

                return repo.GetGroups();
            }
        }
    }
}
