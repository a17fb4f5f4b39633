/*
 * Lists the stored email address groups and lets the user create, rename, delete and view the
 * dependencies of a group, and edit the addresses in it. Each action opens a modal child dialog or
 * calls a repository. After a create, rename or delete the list reloads by raising PropertyChanged
 * for EmailAddressGroups, whose getter queries again, and the selection is then set again by group
 * name. Editing addresses instead copies the dialog's list into the selected item and rebinds only
 * the address view, leaving hasChanges as it was. Closing returns hasChanges as the dialog result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.BeltaBex.DAL;
using LanleDor.Diagnostics;
using LanleDor.UI;
using System.ComponentModel;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for EmailAddressGroupsWindow.xaml
    /// </summary>
    public partial class EmailAddressGroupsWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Nothing resets this, so once a change is made the window reports true when it closes,
        /// even if later actions change nothing.
        /// </summary>
        private bool hasChanges = false;

        /// <summary>
        /// Every read queries the repository and returns new instances. Raising PropertyChanged for
        /// this property is how the list reloads, so any selection must then be reapplied by
        /// GroupName.
        /// </summary>
        public List<EmailAddressGroup> EmailAddressGroups
        {
            get
            {
                return new EmailAddressGroupRepository().GetGroups();
            }
        }

        /// <summary>
        /// Raised only through OnPropertyChanged, and only with the EmailAddressGroups name, which
        /// is what makes the bound list query the repository again.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public EmailAddressGroupsWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        #region event handlers

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // True only after a create, rename or delete in this window.
            DialogResult = hasChanges;
        }

        private void renameButton_Click(object sender, RoutedEventArgs e)
        {
            RenameSelectedEmailAddressGroup();
        }

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DeleteSelectedEmailAddressGroup();
            }
            catch (EmailOptionDependencyException)
            {
                // A delete that is refused because sensors or email sensor groups depend on the
                // group is shown as a dependency prompt rather than a generic error. This catch
                // must come before the general one.
                DisplayEmailAddressGroupDeleteDependencyViolation();
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        private void newButton_Click(object sender, RoutedEventArgs e)
        {
            CreateNewEmailAddressGroup();
        }

        private void viewDependenciesButton_Click(object sender, RoutedEventArgs e)
        {
            ViewDependenciesForSelectedEmailAddressGroup();
        }

        private void editAddressesInGroupButton_Click(object sender, RoutedEventArgs e)
        {
            EditEmailAddressesInSelectedEmailAddressGroup();
        }

        #endregion

        #region methods

        private void RenameSelectedEmailAddressGroup()
        {
            // With no group selected the click does nothing. The same guard is used by delete,
            // edit and view dependencies.
            if (addressGroupsListBox.IsItemSelected())
            {
                RenameEmailAddressGroupWindow renameEmailAddressGroupWindow =
                    new RenameEmailAddressGroupWindow((string)addressGroupsListBox.SelectedValue);

                if (renameEmailAddressGroupWindow.ShowModal())
                {
                    // Reload first so the new name exists in the list. The selection is then set
                    // by name through SelectedValuePath.
                    OnPropertyChanged(new PropertyChangedEventArgs("EmailAddressGroups"));

                    addressGroupsListBox.SelectedValue = renameEmailAddressGroupWindow.NewGroupName;

                    // Set only when the rename dialog returns true, which happens only after its
                    // repository rename succeeds.
                    hasChanges = true;
                }
            }
        }

        private void DeleteSelectedEmailAddressGroup()
        {
            if (addressGroupsListBox.IsItemSelected())
            {
                // Answering No leaves the repository, the list and hasChanges untouched.
                if (MessageBox.Show("Are you sure you wish to delete this group? This action cannot be undone.",
                    "Delete Group", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    EmailAddressGroupRepository emailAddressGroupRepository = new EmailAddressGroupRepository();

                    // If this throws, the reload, the selection move and hasChanges below are
                    // skipped and the exception goes to deleteButton_Click.
                    emailAddressGroupRepository.DeleteGroup((string)addressGroupsListBox.SelectedValue);

                    OnPropertyChanged(new PropertyChangedEventArgs("EmailAddressGroups"));

                    // IsSynchronizedWithCurrentItem is set in XAML, so this selects the first
                    // remaining group. When no groups are left, nothing is selected.
                    addressGroupsListBox.Items.MoveCurrentToFirst();

                    hasChanges = true;
                }
            }
        }

        private void CreateNewEmailAddressGroup()
        {
            InsertEmailAddressGroupWindow insertEmailAddressGroupWindow = 
                new InsertEmailAddressGroupWindow();

            // The insert dialog sets DialogResult to true only after its insert succeeds, so a
            // cancelled or failed insert causes no reload.
            if (insertEmailAddressGroupWindow.ShowModal())
            {
                OnPropertyChanged(new PropertyChangedEventArgs("EmailAddressGroups"));

                // Group.GroupName follows the dialog's text box, so it holds the name that was
                // just inserted.
                addressGroupsListBox.SelectedValue = insertEmailAddressGroupWindow.Group.GroupName;

                hasChanges = true;
            }
        }

        private void EditEmailAddressesInSelectedEmailAddressGroup()
        {
            if (addressGroupsListBox.IsItemSelected())
            {
                EditEmailAddressGroupAddressesWindow editEmailAddressGroupAddressesWindow = 
                    new EditEmailAddressGroupAddressesWindow((string)addressGroupsListBox.SelectedValue);

                // The edit dialog returns true only when it saved an add or a remove. Its
                // Group.EmailAddresses was reread from the repository, so the selected item gets
                // the stored list without a reload of every group.
                if (editEmailAddressGroupAddressesWindow.ShowModal())
                {
                    (addressGroupsListBox.SelectedItem as EmailAddressGroup).EmailAddresses = 
                        editEmailAddressGroupAddressesWindow.Group.EmailAddresses;

                    // The address view is rebound by hand because assigning EmailAddresses on the
                    // selected item raises no change notification here.
                    addressesInGroupListView.ForceBind();
                }
            }
        }

        private void ViewDependenciesForSelectedEmailAddressGroup()
        {
            if (addressGroupsListBox.IsItemSelected())
            {
                EmailAddressGroupDependenciesWindow emailAddressGroupDependenciesWindow =
                    new EmailAddressGroupDependenciesWindow((string)addressGroupsListBox.SelectedValue);

                // Read-only view. Its result is not used.
                emailAddressGroupDependenciesWindow.ShowDialog();
            }
        }

        private void DisplayEmailAddressGroupDeleteDependencyViolation()
        {
            // Shown only for EmailOptionDependencyException. Other delete failures go to
            // ErrorReporting instead.
            string message = "The group has dependencies and cannot be deleted. Please alter the " +
                            "dependent sensors/email sensor groups before deleting. Would you like to view " +
                            "the dependencies for this group?";

            string caption = "Cannot Delete Group";

            if (MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Hand) == MessageBoxResult.Yes)
            {
                // A failed delete leaves the selection unchanged, so this shows the dependencies
                // of the group that could not be deleted.
                ViewDependenciesForSelectedEmailAddressGroup();
            }
        }

        #endregion

        #region event notifiers

        /// <summary>
        /// With no subscriber, for example before the bindings attach, the notification is simply
        /// dropped.
        /// </summary>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        #endregion
    }
}
