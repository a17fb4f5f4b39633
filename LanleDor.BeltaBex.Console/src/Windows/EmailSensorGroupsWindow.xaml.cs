/*
 * Lists the e-mail sensor groups and lets the user create, rename, delete and edit them through
 * dialogs. The window is its own DataContext, so the list binds to Groups, which reads the
 * repository anew on every get. After a dialog changes the database, the action raises
 * PropertyChanged for Groups to reload the list, then reselects the affected group by name. The
 * list's selected value is the group's name, and every dialog and repository call here takes that
 * name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.Diagnostics;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for EmailSensorGroupsWindow.xaml
    /// </summary>
    public partial class EmailSensorGroupsWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Every read queries the repository, so raising PropertyChanged for it reloads the list.
        /// </summary>
        public List<EmailSensorGroup> Groups
        {
            get
            {
                return new EmailSensorGroupRepository().GetGroups();
            }
        }

        /// <summary>
        /// Raised only through OnPropertyChanged, always for Groups.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public EmailSensorGroupsWindow()
        {
            InitializeComponent();
            // With the window as its own DataContext, the XAML bindings resolve Groups against
            // this instance.
            DataContext = this;
        }

        #region event handlers

        private void renameButton_Click(object sender, RoutedEventArgs e)
        {
            RenameSelectedGroup();
        }

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Only deleting and editing e-mail options catch their errors here and pass them to
            // ErrorReporting.GetResponse; the other actions let exceptions propagate.
            try
            {
                DeleteSelectedGroup();
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex);
            }
        }

        private void newButton_Click(object sender, RoutedEventArgs e)
        {
            CreateNewGroup();
        }

        private void editSensorsInGroupButton_Click(object sender, RoutedEventArgs e)
        {
            EditSensorsInSelectedGroup();
        }

        private void editEmailOptionsButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditEmailOptionsOfSelectedGroup();
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex);
            }
        }

        private void viewTimeAllowancesButton_Click(object sender, RoutedEventArgs e)
        {
            if (groupsListBox.IsItemSelected())
            {
                // The time allowances dialog gets the group name, and the list is not reloaded
                // after it closes.
                new EmailSensorGroups.EmailTimeAllowances.IndexWindow((string)groupsListBox.SelectedValue).ShowDialog();
            }
        }

        #endregion

        #region methods

        private void RenameSelectedGroup()
        {
            if (groupsListBox.IsItemSelected())
            {
                RenameEmailSensorGroupWindow window = new RenameEmailSensorGroupWindow((string)groupsListBox.SelectedValue);

                if (window.ShowModal())
                {
                    // The reload must come first: the new name is only among the items after it,
                    // so selecting before would find no match.
                    OnPropertyChanged(new PropertyChangedEventArgs("Groups"));
                    groupsListBox.SelectedValue = window.NewGroupName;
                }
            }
        }

        private void DeleteSelectedGroup()
        {
            if (groupsListBox.IsItemSelected())
            {
                if (MessageBox.Show("Are you sure you wish to delete this group? This action cannot be undone.",
                    "Delete Group", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // The repository deletes by name only after Yes; No leaves the group and the
                    // list as they were.
                    new EmailSensorGroupRepository().DeleteGroup((string)groupsListBox.SelectedValue);

                    OnPropertyChanged(new PropertyChangedEventArgs("Groups"));
                    // The deleted group is gone after the reload, so the first remaining group
                    // becomes current; with none left nothing is selected.
                    groupsListBox.Items.MoveCurrentToFirst();
                }
            }
        }

        private void CreateNewGroup()
        {
            InsertEmailSensorGroupWindow window = new InsertEmailSensorGroupWindow();

            if (window.ShowModal())
            {
                OnPropertyChanged(new PropertyChangedEventArgs("Groups"));
                // The new group is selected by the name the dialog's Group holds.
                groupsListBox.SelectedValue = window.Group.Name;
            }
        }

        private void EditSensorsInSelectedGroup()
        {
            if (groupsListBox.IsItemSelected())
            {
                EditEmailSensorGroupSensorsWindow window = new EditEmailSensorGroupSensorsWindow((string)groupsListBox.SelectedValue);

                if (window.ShowModal())
                {
                    (groupsListBox.SelectedItem as EmailSensorGroup).Sensors = window.Group.Sensors;
                    // The selected item's Sensors list is swapped for the dialog's instead of
                    // reloading Groups, so the selection stays put; ForceBind is then called on
                    // the sensors list view.
                    sensorsListView.ForceBind();
                }
            }
        }

        /// <summary>
        /// A group without stored options gets new ones, which are saved only if the dialog is
        /// confirmed.
        /// </summary>
        private void EditEmailOptionsOfSelectedGroup()
        {
            if (groupsListBox.IsItemSelected())
            {
                string groupName = (string)groupsListBox.SelectedValue;
                EmailSensorGroupRepository repository = new EmailSensorGroupRepository();
                EditEmailSensorGroupEmailOptionsWindow window = new EditEmailSensorGroupEmailOptionsWindow();

                // A group with no stored options gets a new object carrying its name, so
                // SaveOptions knows which group the new options belong to. The same repository
                // instance serves the read and the save.
                window.ConfiguredOptions = repository.GetGroup(groupName).EmailOptions ?? new EmailSensorGroupEmailOptions() { EmailSensorGroupName = groupName };

                if (window.ShowModal())
                {
                    repository.SaveOptions(window.ConfiguredOptions);
                }
            }
        }

        #endregion

        #region event notifiers

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The check covers a window that no binding has subscribed to yet.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        #endregion
    }
}
