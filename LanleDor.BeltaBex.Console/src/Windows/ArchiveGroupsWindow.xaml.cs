/*
 * Lets the user manage archive groups from a list: rename, delete, edit, create and change a
 * group's sensors, each through its own dialog or a confirmation box. The list is bound to Groups,
 * which fetches a fresh list from the repository on every read, so after a change the list is
 * rebound instead of being edited in place. Actions that need a group do nothing when no item is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
	public partial class ArchiveGroupsWindow : Window
	{

		public ArchiveGroupsWindow()
		{
			InitializeComponent();
			DataContext = this;
		}

		/// <summary>
		/// Each read builds a new repository and returns a new list, so rebinding picks up the
		/// renames, deletions and inserts made by the dialogs.
		/// </summary>
		public List<ArchiveGroup> Groups
		{
			get
			{
				var archiveGroupRepo = new ArchiveGroupRepository();
				return archiveGroupRepo.GetGroups();
			}
		}

		private void renameButton_Click(object sender, RoutedEventArgs e)
		{
			RenameSelectedGroup();
		}

		private void deleteButton_Click(object sender, RoutedEventArgs e)
		{
			// Failures while deleting, such as a repository error, go to ErrorReporting instead of
			// escaping the click handler.
			try
			{
				DeleteSelectedGroup();
			} catch (Exception ex) {
				ErrorReporting.GetResponse(ex);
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
			if (groupsListBox.IsItemSelected())
			{
				var window = new RenameArchiveGroupWindow((string)groupsListBox.SelectedValue);
				if (window.ShowModal())
				{
					// The list is rebound before the selection is set, so the renamed group is
					// present and can be selected by its new name.
					groupsListBox.ForceBind();
					groupsListBox.SelectedValue = window.NewGroupName;
				}
			}
		}

		private void DeleteSelectedGroup()
		{
			if (groupsListBox.IsItemSelected())
			{
				var result = MessageBox.Show("Are you sure you wish to delete this group? This action cannot be undone.",
					"Delete Group", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					var repo = new ArchiveGroupRepository();
					repo.DeleteGroup((string) groupsListBox.SelectedValue);
					groupsListBox.ForceBind();
					// The deleted group is gone from the rebound list, so the current item moves
					// to the first group.
					groupsListBox.Items.MoveCurrentToFirst();
				}
			}
		}

		private void EditSelectedGroup()
		{
			if (groupsListBox.IsItemSelected())
			{
				var groupDialog = new UpdateArchiveGroupWindow((string)groupsListBox.SelectedValue);
				groupDialog.ShowDialog();
			}
		}

		private void CreateNewGroup()
		{
			var window = new InsertArchiveGroupWindow();
			if (window.ShowModal())
			{
				groupsListBox.ForceBind();
				groupsListBox.SelectedValue = window.Group.GroupName;
			}
		}

		private void EditSensorsInSelectedGroup()
		{
			if (groupsListBox.IsItemSelected())
			{
				var window = new EditArchiveGroupSensorsWindow((string) groupsListBox.SelectedValue);
				if (window.ShowModal())
				{
					(groupsListBox.SelectedItem as ArchiveGroup).Sensors = window.Group.Sensors;
					// Only the selected group's sensors are replaced with the dialog's result and
					// the sensor list rebound, without reloading every group.
					sensorsListView.ForceBind();
				}
			}
		}
	}
}
