/*
 * Window for managing stored email addresses, bound to itself. The EmailAddresses property rereads
 * the repository on every get, so raising PropertyChanged for it is how the list is refreshed
 * after each rename, edit, insert or delete. Rename, edit and new open a modal child window and,
 * when it reports success, refresh the list and reselect the affected address by its string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    public partial class EmailAddressesWindow : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public EmailAddressesWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// A new repository and a new list are made on each get; nothing is cached here.
        /// </summary>
        public List<EmailAddress> EmailAddresses
        {
            get { return new EmailAddressRepository().GetAddresses(); }
        }

        void renameButton_Click(object sender, RoutedEventArgs e)
        {
            RenameSelectedEmailAddress();
        }

        void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Only delete catches exceptions here; exceptions from the other handlers reach the
            // application's dispatcher handler.
            try {
                DeleteSelectedEmailAddress();
            }
            catch (Exception exception) {
                ErrorReporting.GetResponse(exception);
            }
        }

        void editButton_Click(object sender, RoutedEventArgs e)
        {
            EditSelectedEmailAddress();
        }

        void newButton_Click(object sender, RoutedEventArgs e)
        {
            CreateNewEmailAddress();
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null) {
                PropertyChanged(this, e);
            }
        }

        private void RenameSelectedEmailAddress()
        {
            if (addressListView.IsItemSelected()) {
                var window = new RenameEmailAddressWindow((string)addressListView.SelectedValue);
                if (window.ShowModal()) {
                    OnPropertyChanged(new PropertyChangedEventArgs("EmailAddresses"));
                    // Uses the string typed in the rename window, since the old string no longer
                    // matches any item after the refresh.
                    addressListView.SelectedValue = window.NewAddressString;
                }
            }
        }

        private void DeleteSelectedEmailAddress()
        {
            // The && short-circuits, so the confirmation box is shown only when an item is
            // selected; any answer but Yes leaves the address in place.
            if (addressListView.IsItemSelected() && MessageBox.Show("Are you sure you wish to delete this address? This action cannot be undone.", "Delete Address", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                new EmailAddressRepository().DeleteAddress((string)addressListView.SelectedValue);
                OnPropertyChanged(new PropertyChangedEventArgs("EmailAddresses"));
                // With the deleted item gone, selection moves to the first remaining address.
                addressListView.Items.MoveCurrentToFirst();
            }
        }

        private void EditSelectedEmailAddress()
        {
            if (addressListView.IsItemSelected()) {
                var window = new UpdateEmailAddressWindow((string)addressListView.SelectedValue);
                if (window.ShowModal()) {
                    OnPropertyChanged(new PropertyChangedEventArgs("EmailAddresses"));
                    // EmailAddressString is the string passed in when the window was made, so the
                    // original address is reselected.
                    addressListView.SelectedValue = window.EmailAddressString;
                }
            }
        }

        private void CreateNewEmailAddress()
        {
            var window = new InsertEmailAddressWindow();
            if (window.ShowModal()) {
                OnPropertyChanged(new PropertyChangedEventArgs("EmailAddresses"));
                addressListView.SelectedValue = window.EmailAddress.AddressString;
            }
        }
    }
}
