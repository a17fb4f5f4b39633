/*
 * Edits which sensors belong to the email sensor group named by GroupName, writing each add or
 * remove straight to the repository. Removals take the list view's current selection, and
 * additions come from a modal sensor picker. After each change the group's Sensors list is
 * reloaded from the repository and the list view is rebound. changesMade records whether any write
 * happened, and closing returns it as the dialog result.
 */
using System;
using System.Linq;
using System.Windows;
using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
	public partial class EditEmailSensorGroupSensorsWindow : Window
	{
		/// <summary>
		/// Cache behind Group; it stays null until Group is first read.
		/// </summary>
		private EmailSensorGroup group;
		/// <summary>
		/// Set by any successful add or remove and never cleared, so it stays true for the rest of
		/// the window's life.
		/// </summary>
		private bool changesMade;

		#region Constructor

		public EditEmailSensorGroupSensorsWindow(string groupName)
		{
			InitializeComponent();
			this.GroupName = groupName;
			// The window is its own binding source, so XAML bindings resolve GroupName and Group
			// on this instance.
			this.DataContext = this;
		}

		#endregion

		#region Event Handlers

		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult closes a window shown as a dialog; the caller gets false when
			// nothing was written.
			this.DialogResult = this.changesMade;
		}

		private void removeButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				RemoveSelectedSensors();
			}
			catch (Exception exc)
			{
				ErrorReporting.GetResponse(exc, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
			}
		}

		private void addButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				AddSensors();
			}
			catch (Exception exc)
			{
				ErrorReporting.GetResponse(exc, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
			}
		}

		#endregion

		#region Event Action Methods

		private void RemoveSelectedSensors()
		{
			EmailSensorGroupSensorRepository repository;

			if (this.sensorsListView.IsItemSelected())
			{
				repository = new EmailSensorGroupSensorRepository();

				foreach (Sensor sensor in this.sensorsListView.SelectedItems.Cast<Sensor>())
				{
					// Each sensor is removed by its own call, so if one call throws, the removals
					// before it have already been made and RefreshSensors is skipped.
					repository.RemoveSensorFromGroup(sensor.UniqueID, this.GroupName);
					this.changesMade = true;
				}

				RefreshSensors();
			}
		}

		private void AddSensors()
		{
			EmailSensorGroupSensorRepository groupSensorRepo;
			SelectSensorsWindow win;

			win = new SelectSensorsWindow(new SensorRepository());
			if (win.ShowModal())
			{
				groupSensorRepo = new EmailSensorGroupSensorRepository();

				foreach (Sensor sensor in win.SelectedSensors)
				{
					// Compares by UniqueID against the group's sensors as last loaded; for a group
					// holding A and B with B and C picked, only C is added.
					if (!this.Group.Sensors.Exists(s => { return s.UniqueID.Equals(sensor.UniqueID); }))
					{
						groupSensorRepo.AddSensorToGroup(sensor.UniqueID, this.GroupName);
						this.changesMade = true;
					}
				}

				// changesMade is cumulative, so this also refreshes when nothing new was added but
				// an earlier remove succeeded.
				if (this.changesMade)
				{
					RefreshSensors();
				}
			}
		}

		private void RefreshSensors()
		{
			EmailSensorGroupSensorRepository repository = new EmailSensorGroupSensorRepository();

			// Replaces the cached group's Sensors list with fresh repository data; ForceBind then
			// makes the list view show it.
			this.Group.Sensors = repository.GetSensorsInGroup(this.GroupName);
			this.sensorsListView.ForceBind();
		}

		#endregion

		#region Bound Properties

		public string GroupName
		{
			get;
			private set;
		}

		public EmailSensorGroup Group
		{
			get
			{
				if (this.group == null)
				{
					EmailSensorGroupRepository repository = new EmailSensorGroupRepository();
					this.group = repository.GetGroup(this.GroupName);
				}

				return this.group;
			}
			private set
			{
				this.group = value;
			}
		}

		#endregion
	}
}
