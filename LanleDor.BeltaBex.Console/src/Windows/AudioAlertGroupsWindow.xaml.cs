/*
 * Lists audio alert groups and lets the user create, rename, delete and edit the selected group,
 * and change which sensors belong to it. Each action either opens a child dialog or calls the
 * repository directly. The window is its own DataContext, so the Groups property supplies the
 * list. After a child dialog reports a change, the list is rebound and the affected group is
 * selected again by name, so the user keeps their place.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL.Repositories;
using System.IO.Ports;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for AudioAlertGroupsWindow.xaml
    /// </summary>
    public partial class AudioAlertGroupsWindow : Window
    {
        public AudioAlertGroupsWindow()
        {
            InitializeComponent();

            this.DataContext = this;
        }

        private void renameButton_Click(object sender, RoutedEventArgs e)
        {
            RenameSelectedGroup();
        }

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DeleteSelectedGroup();
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        private void editButton_Click(object sender, RoutedEventArgs e)
        {
            EditSelectedGroup();
        }

        private void newButton_Click(object sender, RoutedEventArgs e)
        {
            CreateNewGroup();
        }

        private void editSensorsInGroupButton_Click(object sender, RoutedEventArgs e)
        {
            EditSensorsInSelectedGroup();
        }

        private void RenameSelectedGroup()
        {
            if (this.groupsListBox.IsItemSelected())
            {
                // SelectedValue is cast to string, so the list's value path must yield the group
                // name; the rename dialog is given the current name to start from.
                RenameAudioAlertGroupWindow renameWindow = new RenameAudioAlertGroupWindow((string)this.groupsListBox.SelectedValue);

                if (renameWindow.ShowModal())
                {
                    // The list is rebound to pick up the renamed group, and the selection is then
                    // set by the new name because the old name no longer matches any item.
                    this.groupsListBox.ForceBind();
                    this.groupsListBox.SelectedValue = renameWindow.NewGroupName;
                }
            }
        }

        private void DeleteSelectedGroup()
        {
            if (this.groupsListBox.IsItemSelected())
            {
                // Only an explicit Yes deletes; No or closing the message box leaves the group and
                // the list untouched.
                if (MessageBox.Show("Are you sure you wish to delete this group? This action cannot be undone.", "Delete Group", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    AudioAlertGroupRepository repository = new AudioAlertGroupRepository();
                    repository.DeleteGroup((string)this.groupsListBox.SelectedValue);

                    this.groupsListBox.ForceBind();
                    // Once the deleted item is gone, the current item moves to the first remaining
                    // group so that a group stays selected whenever any remain.
                    this.groupsListBox.Items.MoveCurrentToFirst();
                }
            }
        }

        private void EditSelectedGroup()
        {
            if (this.groupsListBox.IsItemSelected())
            {
                UpdateAudioAlertGroupWindow updateWindow = new UpdateAudioAlertGroupWindow((string)this.groupsListBox.SelectedValue);
                // This uses plain ShowDialog and ignores its result, so the list is not rebound
                // after an update.
                updateWindow.ShowDialog();
            }
        }

        private void CreateNewGroup()
        {
            InsertAudioAlertGroupWindow insertWindow = new InsertAudioAlertGroupWindow();

            if (insertWindow.ShowModal())
            {
                this.groupsListBox.ForceBind();
                // The new group is located through the Group object that the insert dialog bound
                // its fields to and then inserted.
                this.groupsListBox.SelectedValue = insertWindow.Group.GroupName;
            }
        }

        private void EditSensorsInSelectedGroup()
        {
            if (this.groupsListBox.IsItemSelected())
            {
                EditAudioAlertGroupSensorsWindow editSensorsWindow = new EditAudioAlertGroupSensorsWindow((string)this.groupsListBox.SelectedValue);

                // On a change, the selected item's sensor list is replaced with the list the
                // dialog reloaded after its last write. This avoids reloading every group, so only
                // the sensors view needs rebinding.
                if (editSensorsWindow.ShowModal())
                {
                    (this.groupsListBox.SelectedItem as LanleDor.BeltaBex.DAL.Model.AudioAlertGroup).Sensors = editSensorsWindow.Group.Sensors;
                    this.sensorsListView.ForceBind();
                }
            }
        }

        #region Properties

        /// <summary>
        /// Nothing is cached: every read creates a repository and fetches all groups, so each
        /// rebind reflects the current store.
        /// </summary>
        public List<LanleDor.BeltaBex.DAL.Model.AudioAlertGroup> Groups
        {
            get
            {
                AudioAlertGroupRepository repository = new AudioAlertGroupRepository();
                return repository.GetGroups();
            }
        }

        #endregion
    }
}
