/*
 * Edits which sensors belong to one archive group by removing the sensors selected in the list or
 * adding sensors picked in a selection dialog. Each change is written straight to the repository.
 * The group is loaded by name on first access to Group. After changes, its Sensors list is
 * replaced from the repository and the list view is rebound. A flag records whether any write
 * happened, and closing the window reports that flag as the dialog result so the caller knows
 * whether to refresh.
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
    /// Interaction logic for EditArchiveGroupSensorsWindow.xaml
    /// </summary>
    public partial class EditArchiveGroupSensorsWindow : Window
    {
        /// <summary>
        /// Backing cache for Group; it stays null until the first read loads it.
        /// </summary>
        private LanleDor.BeltaBex.DAL.Model.ArchiveGroup group;
        /// <summary>
        /// Set after any add or remove and never reset, so it covers every edit made while the
        /// window was open.
        /// </summary>
        private bool changesMade = false;

        public EditArchiveGroupSensorsWindow(string groupName)
        {
            InitializeComponent();

            this.GroupName = groupName;

            this.DataContext = this;
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult ends the modal dialog. It is false when nothing was written,
            // for example when every sensor picked for adding was already in the group.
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
                ArchiveGroupSensorsRepository repository = new ArchiveGroupSensorsRepository();

                // Each selected sensor is removed by its UniqueID in a separate repository call.
                // An exception partway through keeps the earlier removals and skips the refresh.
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
                ArchiveGroupSensorsRepository repository = new ArchiveGroupSensorsRepository();

                foreach (LanleDor.BeltaBex.DAL.Model.Sensor sensor in selectSensorsWindow.SelectedSensors)
                {
                    // Sensors already in the cached group are matched by UniqueID and skipped, so
                    // picking an existing member writes nothing and does not set changesMade.
                    if (!Group.Sensors.Exists(s => s.UniqueID.Equals(sensor.UniqueID)))
                    {
                        repository.AddSensorToGroup(sensor.UniqueID, GroupName);

                        changesMade = true;
                    }
                }

                // Because changesMade persists, an earlier removal also triggers this refresh even
                // if no new sensor was added this time.
                if (changesMade)
                {
                    RefreshSensors();
                }
            }
        }

        private void RefreshSensors()
        {
            ArchiveGroupSensorsRepository repository = new ArchiveGroupSensorsRepository();
            // The cached list is replaced with the stored membership rather than edited in place,
            // so the view shows what the repository actually holds.
            Group.Sensors = repository.GetSensorsInGroup(GroupName);

            this.sensorsListView.ForceBind();
        }

        #region Properties

        public string GroupName { get; private set; }

        /// <summary>
        /// The first read fetches the group by GroupName and caches it; later reads return the same
        /// object, whose Sensors RefreshSensors replaces.
        /// </summary>
        public LanleDor.BeltaBex.DAL.Model.ArchiveGroup Group
        {
            get
            {
                if (this.group == null)
                {
                    ArchiveGroupRepository repository = new ArchiveGroupRepository();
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
