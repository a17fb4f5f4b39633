/*
 * A modal dialog for picking one email address group from the list bound to Groups. OK closes it
 * with a true result only when a group is selected, and the caller reads the choice through
 * SelectedEmailAddressGroup.
 */
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;
using System.Collections.Generic;
using System.Windows;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for SelectEmailAddressGroupWindow.xaml
    /// </summary>
    public partial class SelectEmailAddressGroupWindow : Window
    {
        public SelectEmailAddressGroupWindow()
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
            if (groupsListBox.SelectedItem == null)
            {
                this.DisplayInputError("An email group must be selected.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each read builds a new repository and fetches the groups again, so the window never
        /// caches the list.
        /// </summary>
        public List<EmailAddressGroup> Groups
        {
            get
            {
                var repository = new EmailAddressGroupRepository();
                return repository.GetGroups();
            }
        }

        public EmailAddressGroup SelectedEmailAddressGroup
        {
            get
            {
                // Returns null when nothing is selected or when the selected item is not an
                // EmailAddressGroup.
                return groupsListBox.SelectedItem as EmailAddressGroup;
            }
        }
    }
}
