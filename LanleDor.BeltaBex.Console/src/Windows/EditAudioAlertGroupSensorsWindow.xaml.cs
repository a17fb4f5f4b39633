/*
 * Edits the sensor membership of one audio alert group, removing the sensors selected in the list
 * or adding sensors chosen in a selection dialog. Each change goes directly to the repository. The
 * group is fetched lazily by name, and its Sensors list is reloaded after changes before the view
 * is rebound. Closing reports whether any write happened. The caller copies Group.Sensors from
 * this window onto its own selected item, so that list must be current when the window closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for EditAudioAlertGroupSensorsWindow.xaml
    /// </summary>
    public partial class EditAudioAlertGroupSensorsWindow : Window
    {
        /// <summary>
        /// Lazily filled by Group; null means the group has not been fetched yet.
        /// </summary>
        private LanleDor.BeltaBex.DAL.Model.AudioAlertGroup group;
        /// <summary>
        /// Turns true on the first add or remove and stays true until the window closes.
        /// </summary>
        private bool changesMade = false;

        public EditAudioAlertGroupSensorsWindow(string groupName)
        {
            InitializeComponent();

            this.GroupName = groupName;

            this.DataContext = this;
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog result is the change flag, so the caller refreshes only when something
            // was written.
            this.DialogResult = changesMade;
        }

        private void removeButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RemoveSelectedSensors();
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
                AddSensors();
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        private void RemoveSelectedSensors()
        {
            if (sensorsListView.IsItemSelected())
            {
                AudioAlertGroupSensorsRepository repository = new AudioAlertGroupSensorsRepository();

                // Selected items are cast to Sensor and removed one call at a time by UniqueID; a
                // failure stops the loop and leaves earlier removals in effect.
                foreach (LanleDor.BeltaBex.DAL.Model.Sensor sensor in sensorsListView.SelectedItems.Cast<LanleDor.BeltaBex.DAL.Model.Sensor>())
                {
                    repository.RemoveSensorFromGroup(sensor.UniqueID, GroupName);
                }

                changesMade = true;

                RefreshSensors();
            }
        }

        private void AddSensors()
        {
            SensorRepository sensorRepository = new SensorRepository();
            SelectSensorsWindow selectSensorsWindow = new SelectSensorsWindow(sensorRepository);

            if (selectSensorsWindow.ShowModal())
            {
                AudioAlertGroupSensorsRepository repository = new AudioAlertGroupSensorsRepository();

                foreach (LanleDor.BeltaBex.DAL.Model.Sensor sensor in selectSensorsWindow.SelectedSensors)
                {
                    // A duplicate check by UniqueID against the cached membership prevents adding
                    // the same sensor twice; skipped sensors do not count as changes.
                    if (!this.Group.Sensors.Exists(s => s.UniqueID.Equals(sensor.UniqueID)))
                    {
                        repository.AddSensorToGroup(sensor.UniqueID, GroupName);

                        changesMade = true;
                    }
                }

                // This also fires when only an earlier removal set the flag, which simply reloads
                // an already current list.
                if (changesMade)
                {
                    RefreshSensors();
                }
            }
        }

        private void RefreshSensors()
        {
            AudioAlertGroupSensorsRepository repository = new AudioAlertGroupSensorsRepository();
            // Replacing Sensors on the cached Group is what lets the caller read the final
            // membership after the dialog returns.
            this.Group.Sensors = repository.GetSensorsInGroup(this.GroupName);

            this.sensorsListView.ForceBind();
        }

        #region Properties

        public string GroupName { get; private set; }

        /// <summary>
        /// The first access loads the group by GroupName; the cached instance is then reused for
        /// duplicate checks and refreshed sensor lists.
        /// </summary>
        public LanleDor.BeltaBex.DAL.Model.AudioAlertGroup Group
        {
            get
            {
                if (this.group == null)
                {
                    AudioAlertGroupRepository repository = new AudioAlertGroupRepository();
                    this.group = repository.GetGroup(GroupName);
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
