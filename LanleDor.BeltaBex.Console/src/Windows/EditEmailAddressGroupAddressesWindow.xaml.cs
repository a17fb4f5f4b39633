/*
 * Lets the user view and change which email addresses belong to one named group. Group is loaded
 * lazily from the repository by name, and the XAML binds to this window through DataContext.
 * Adding and removing write membership straight to the repository, after which RefreshAddresses
 * reloads the address list and rebinds the list view. A changesMade flag becomes the dialog result
 * on close, so the caller can tell whether anything was altered.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.Diagnostics;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for EditEmailAddressGroupAddressesWindow.xaml
    /// </summary>
    public partial class EditEmailAddressGroupAddressesWindow : Window
    {
        public string GroupName { get; private set; }

        private EmailAddressGroup group = null;
        public EmailAddressGroup Group
        {
            get
            {
                if (group == null)
                {
                    EmailAddressGroupRepository emailAddressGroupRepository =
                        new EmailAddressGroupRepository();

                    group = emailAddressGroupRepository.GetGroup(GroupName);
                }

                return group;
            }

            private set { group = value; }
        }

        /// <summary>
        /// Set after membership writes and never reset to false, so once any change is made the
        /// dialog reports true.
        /// </summary>
        private bool changesMade = false;

        public EditEmailAddressGroupAddressesWindow(string groupName)
        {
            InitializeComponent();

            GroupName = groupName;
            DataContext = this;
        }

        #region event handlers

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown as a dialog and hands changesMade back to
            // the caller.
            DialogResult = changesMade;
        }

        private void removeButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RemoveSelectedAddresses();
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AddAddresses();
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        #endregion

        #region methods

        private void RemoveSelectedAddresses()
        {
            if (addressesListView.IsItemSelected())
            {
                EmailAddressGroupAddressesRepository addressGroupAddressesRepository =
                    new EmailAddressGroupAddressesRepository();

                // Each selected item is removed from the group by its address string. The flag and
                // refresh come after the whole loop, so an exception partway through skips both.
                foreach (EmailAddress address in addressesListView.SelectedItems.Cast<EmailAddress>())
                {
                    addressGroupAddressesRepository.RemoveAddressFromGroup(address.AddressString, GroupName);
                }

                changesMade = true;

                RefreshAddresses();
            }
        }

        private void AddAddresses()
        {
            SelectEmailAddressesWindow selectEmailAddressesWindow = 
                new SelectEmailAddressesWindow();

            if (selectEmailAddressesWindow.ShowModal())
            {
                EmailAddressGroupAddressesRepository emailAddressGroupAddressesRepository =
                    new EmailAddressGroupAddressesRepository();

                foreach (var addr in selectEmailAddressesWindow.SelectedEmailAddresses)
                {
                    // Uses case-sensitive string equality against the cached list. For example,
                    // with the group holding "a@x" and the selection "a@x","b@y", only "b@y" is
                    // written.
                    if (!Group.EmailAddresses.Exists(a => a.AddressString.Equals(addr.AddressString)))
                    {
                        emailAddressGroupAddressesRepository.AddAddressToGroup(addr.AddressString,
                            Group.GroupName);

                        changesMade = true;
                    }
                }

                // Because the flag persists, a later add that finds nothing new still refreshes if
                // an earlier operation changed the group.
                if (changesMade)
                {
                    RefreshAddresses();
                }
            }
        }

        private void RefreshAddresses()
        {
            EmailAddressGroupAddressesRepository addressGroupAddressesRepository =
                new EmailAddressGroupAddressesRepository();

            // Replaces the cached list with the repository's current contents, so later duplicate
            // checks in AddAddresses see the new membership.
            Group.EmailAddresses = addressGroupAddressesRepository.GetAddressesInGroup(GroupName);

            addressesListView.ForceBind();
        }

        #endregion
    }
}
