/*
 * Builds a new Sensor from the form and up to six email notification setups, checks the ID,
 * display name and coordinates, then stores everything. Each Edit…Notification method opens a
 * modal editor on the sensor's current options or on a fresh set, and keeps the result only when
 * the editor is accepted. On OK, InsertSensor may disable the other sensors, sets the archive
 * threshold, and inserts the sensor. It then inserts each options set the user accepted, after
 * stamping it with the final unique ID, and last rewrites the FTP upload list in configuration.
 * Exceptions from OK and from the primary check box go to ErrorReporting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LanleDor.Diagnostics;
using LanleDor.IO.Licensing;
using LanleDor.Core.Data;
using LanleDor.Core.Hardware;
using LanleDor.BeltaBex.Core.IO;
using LanleDor.BeltaBex.DAL;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;
using Forms = System.Windows.Forms;

namespace LanleDor.BeltaBex.Console.Windows
{
    public partial class InsertSensorWindow : Window
    {
        public Sensor Sensor { get; private set; }
        /// <summary>
        /// Set by the caller. When it is true and the new sensor is enabled, InsertSensor calls
        /// DisableAllBut with this sensor's ID before inserting it.
        /// </summary>
        public bool IsOnlyOneEnabledUniqueIDAllowed { get; set; }
        /// <summary>
        /// Read from configuration on every get, so it is not a stored copy.
        /// </summary>
        public bool IsFtpEnabled { get { return BeltaBexConfiguration.Default.IsUsingXmlToFtp; } }

        /// <summary>
        /// Bound to the upload check box in the XAML; it is read only in InsertSensor to decide
        /// whether this sensor's ID is added to or removed from the FTP upload list.
        /// </summary>
        public bool IsUploadingXmlToFtp { get; set; }

        /// <summary>
        /// Taken from the current product license each time it is read.
        /// </summary>
        public bool IsOutputDataToXmlEnabled { get { return ProductLicenseMonitor.License.IsXmlAllowed; } }

        public InsertSensorWindow()
        {
            InitializeComponent();

            // The starting values for a new sensor: archiving is on, and the XML folder is the
            // configured archive folder.
            Sensor = new Sensor()
            {
                DisplayName = "LanleDor Sensor",
                XmlFolderPath = BeltaBexConfiguration.Default.ArchiveFolderPath,
                IsArchivingEnabled = true,
                UseLiveDataFolderForStormLogging = true
            };

            // Lets the XAML bindings reach Sensor and the flag properties of this window.
            DataContext = this;
        }

        #region Event Handlers

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Enter presses OK without moving focus, so the focused box's text is written to the model first.
                (System.Windows.Input.Keyboard.FocusedElement as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                // A failed check shows a message and leaves the dialog open. DialogResult is set
                // only after InsertSensor finishes without throwing.
                if (IsValid())
                {
                    InsertSensor();
                    DialogResult = true;
                }
            }
            catch (Exception x)
            {
                ErrorReporting.GetResponse(x);
            }
        }

        /// <summary>
        /// A check box's Click is raised after its state has toggled, so the warning check sees the
        /// new state.
        /// </summary>
        private void isPrimaryCheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DisplayPrimarySensorWarning();
            }
            catch (Exception x)
            {
                ErrorReporting.GetResponse(x);
            }
        }

        private void isArchivingEnabledCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Warns only when the box has just been cleared.
            DisplayArchivingDisabledWarning();
        }

        private void browseForLiveDataFolderButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseForXmlFolder();
        }

        private void editEmergencyNotificationButton_Click(object sender, RoutedEventArgs e)
        {
            EditEmergencyNotification();
        }

        private void editWarningNotificationButton_Click(object sender, RoutedEventArgs e)
        {
            EditWarningNotification();
        }

        private void editRedAlertNotificationButton_Click(object sender, RoutedEventArgs e)
        {
            EditRedAlertNotification();
        }

        private void editTestPassedNotificationButton_Click(object sender, RoutedEventArgs e)
        {
            EditTestPassNotification();
        }

        private void editTestFailedNotificationButton_Click(object sender, RoutedEventArgs e)
        {
            EditTestFailNotification();
        }

        private void editDataOldNotificationButton_Click(object sender, RoutedEventArgs e)
        {
            EditDataOldNotification();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Checks run in form order and stop at the first failure, which gets both the message and
        /// keyboard focus. Each check reads the text boxes directly, so it sees exactly what is on
        /// screen.
        /// </summary>
        private bool IsValid()
        {
            if(!UniqueId.IsValid(uniqueIDTextBox.Text))
            {
                WindowExtensions.DisplayInputError(this, "A valid unique ID must be supplied.");
                uniqueIDTextBox.Focus();
                return false;
            }

            if (!UnitReadout.IsDisplayNameValid(displayNameTextBox.Text))
            {
                WindowExtensions.DisplayInputError(this, "A valid display name must be supplied. Display names must contain alphanumeric characters and can contain apostrophes.");
                displayNameTextBox.Focus();
                return false;
            }

            if(!SensorLocation.LatitudeIsValid(latitudeTextBox.Text))
            {
                WindowExtensions.DisplayInputError(this, "A valid latitude must be provided.");
                latitudeTextBox.Focus();
                return false;
            }

            if (!SensorLocation.LongitudeIsValid(longitudeTextBox.Text))
            {
                WindowExtensions.DisplayInputError(this, "A valid longitude must be provided.");
                longitudeTextBox.Focus();
                return false;
            }

            return true;
        }

        private void DisplayPrimarySensorWarning()
        {
            // Warns only when the box has just become checked; clearing it is silent.
            if (isPrimaryCheckBox.IsChecked.GetValueOrDefault(false))
            {
                // This reads every stored sensor. The new sensor is not stored yet, so its own
                // enabled box is counted separately below.
                List<Sensor> sensors = new SensorRepository().GetSensors();
                int enabledSensorCount = sensors.Where(s => s.IsEnabled).Count();  // Count the number of enabled sensors we are talking to

                // Example: one enabled stored sensor plus a checked enable box gives 1 + 1 = 2,
                // which is more than 1, so the warning shows. With no enabled stored sensors and
                // the box checked, the total is 1 and nothing is shown.
                if( ( enabledSensorCount + (isEnabledCheckBox.IsChecked.GetValueOrDefault(false) ? 1 : 0 ) )  > 1)  //If we are checking this on a new sensor, the sensor doesn't get enabled below and we need to consider this...
                {
                    MessageBox.Show("Warning! Only check this box if you are receiving data from a single LanleDor sensor. Using this feature while receiving data from multiple sensors could have unintended results.", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        private void DisplayArchivingDisabledWarning()
        {
            if (!enableArchivingCheckBox.IsChecked.GetValueOrDefault(false))
            {
                MessageBox.Show("Warning: Disabling archiving will not allow you to view historical storm data at a later date.", "Archiving Disabled", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        
        /// <summary>
        /// Called from InsertSensor after the sensor itself has been inserted. An options set the
        /// user never accepted in an editor stays null, so it is skipped and nothing is stored for
        /// it.
        /// </summary>
        private void SaveEmailNotificationOptions()
        {
            // Options edited before the unique ID was corrected take the ID the sensor is stored under.
            foreach (SensorEmailOptions options in new SensorEmailOptions[] { Sensor.EmergencySensorEmailOptions, Sensor.WarningSensorEmailOptions, Sensor.RedAlertSensorEmailOptions,
                Sensor.TestPassSensorEmailOptions, Sensor.TestFailSensorEmailOptions, Sensor.DataOldSensorEmailOptions }.Where(o => o != null))
                options.SensorUniqueID = Sensor.UniqueID;

            // The first three sets are SensorEmailOptionsWithMessages and the last three are plain
            // SensorEmailOptions. Each kind is stored by its own repository.
            if (Sensor.EmergencySensorEmailOptions != null)
            {
                new EmergencySensorEmailOptionsRepository().InsertOptions(Sensor.EmergencySensorEmailOptions);
            }

            if (Sensor.WarningSensorEmailOptions != null)
            {
                new WarningSensorEmailOptionsRepository().InsertOptions(Sensor.WarningSensorEmailOptions);
            }

            if (Sensor.RedAlertSensorEmailOptions != null)
            {
                new RedAlertSensorEmailOptionsRepository().InsertOptions(Sensor.RedAlertSensorEmailOptions);
            }

            if (Sensor.TestPassSensorEmailOptions != null)
            {
                new TestPassSensorEmailOptionsRepository().InsertOptions(Sensor.TestPassSensorEmailOptions);
            }
            if (Sensor.TestFailSensorEmailOptions != null)
            {
                new TestFailSensorEmailOptionsRepository().InsertOptions(Sensor.TestFailSensorEmailOptions);
            }

            if (Sensor.DataOldSensorEmailOptions != null)
            {
                new DataOldSensorEmailOptionsRepository().InsertOptions(Sensor.DataOldSensorEmailOptions);
            }
        }

        /// <summary>
        /// Maps the two radio buttons to the stored threshold text. If neither is checked,
        /// ArchiveThreshold keeps whatever value it already had.
        /// </summary>
        private void SaveArchiveOptions()
        {
            if(isArchivingAllRadioButton.IsChecked.GetValueOrDefault(false))
            {
                Sensor.ArchiveThreshold = "All";
            }          
            else if(isArchivingStormRadioButton.IsChecked.GetValueOrDefault(false))
            {
                Sensor.ArchiveThreshold = "Storm";
            }
        }

        /// <summary>
        /// DisableAllBut runs before the insert, so it touches only sensors that are already
        /// stored. The threshold is set before InsertSensor so that it is stored with the sensor.
        /// Email options are saved after the sensor, and the FTP list is updated last.
        /// </summary>
        private void InsertSensor()
        {
            SensorRepository repository = new SensorRepository();

            if (Sensor.IsEnabled && IsOnlyOneEnabledUniqueIDAllowed)
            {
                repository.DisableAllBut(Sensor.UniqueID);
            }

            SaveArchiveOptions();
            repository.InsertSensor(Sensor);

            SaveEmailNotificationOptions();

            // Remove followed by Add leaves the ID in the list once and at the end. Example:
            // ["A","B"] with upload checked for "A" becomes ["B","A"], and with it unchecked
            // becomes ["B"]. Removing an ID that is not in the list simply returns false.
            List<string> ftpSensorList = BeltaBexConfiguration.Default.FtpSensorList;
            if (IsUploadingXmlToFtp)
            {
                ftpSensorList.Remove(Sensor.UniqueID);
                ftpSensorList.Add(Sensor.UniqueID);
            }
            else
            {
                ftpSensorList.Remove(Sensor.UniqueID);
            }
            // Assigning the list back and calling Save stores the change in the settings, whether
            // or not the getter handed out a copy.
            BeltaBexConfiguration.Default.FtpSensorList = ftpSensorList;
            BeltaBexConfiguration.Default.Save();
        }

        private void BrowseForXmlFolder()
        {
            // The using block disposes the dialog. Only OK writes the chosen path; Cancel leaves
            // the text box as it was.
            using (Forms.FolderBrowserDialog dialog = new Forms.FolderBrowserDialog())
            {
                dialog.Description = "Select a folder to store the XML data in.";

                if (dialog.ShowDialog() == Forms.DialogResult.OK)
                {
                    liveDataFolderPathTextBox.Text = dialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Hands the editor either the existing options object or a new one stamped with the
        /// current unique ID. Only an accepted editor replaces the sensor's options and refreshes
        /// the label, so cancelling a first edit leaves the property null.
        /// </summary>
        private void EditEmergencyNotification()
        {
            SensorEmailOptionsWithMessages emergencyOptions = Sensor.EmergencySensorEmailOptions;
            EditSensorEmailOptionsWithMessagesWindow window = new EditSensorEmailOptionsWithMessagesWindow();

            if (emergencyOptions == null)
            {
                emergencyOptions = new SensorEmailOptionsWithMessages();
                emergencyOptions.SensorUniqueID = Sensor.UniqueID;
            }

            window.ConfiguredOptions = emergencyOptions;
            window.Title = "Edit Sensor Emergency Email Options";

            if (window.ShowModal())
            {
                Sensor.EmergencySensorEmailOptions = window.ConfiguredOptions;
                UpdateNotificationLabel(Sensor.EmergencySensorEmailOptions, emergencyNotificationStatusLabel);
            }
        }

        /// <summary>
        /// Follows the same flow as EditEmergencyNotification, for the warning options and their
        /// label.
        /// </summary>
        private void EditWarningNotification()
        {
            SensorEmailOptionsWithMessages warningOptions = Sensor.WarningSensorEmailOptions;
            EditSensorEmailOptionsWithMessagesWindow window = new EditSensorEmailOptionsWithMessagesWindow();

            if (warningOptions == null)
            {
                warningOptions = new SensorEmailOptionsWithMessages();
                warningOptions.SensorUniqueID = Sensor.UniqueID;
            }

            window.ConfiguredOptions = warningOptions;
            window.Title = "Edit Sensor Warning Email Options";

            if (window.ShowModal())
            {
                Sensor.WarningSensorEmailOptions = window.ConfiguredOptions;
                UpdateNotificationLabel(Sensor.WarningSensorEmailOptions, warningNotificationStatusLabel);
            }
        }

        /// <summary>
        /// Follows the same flow as EditEmergencyNotification, for the red alert options and their
        /// label.
        /// </summary>
        private void EditRedAlertNotification()
        {
            SensorEmailOptionsWithMessages redAlertOptions = Sensor.RedAlertSensorEmailOptions;
            EditSensorEmailOptionsWithMessagesWindow window = new EditSensorEmailOptionsWithMessagesWindow();

            if (redAlertOptions == null)
            {
                redAlertOptions = new SensorEmailOptionsWithMessages();
                redAlertOptions.SensorUniqueID = Sensor.UniqueID;
            }

            window.ConfiguredOptions = redAlertOptions;
            window.Title = "Edit Sensor Red Alert Email Options";

            if (window.ShowModal())
            {
                Sensor.RedAlertSensorEmailOptions = window.ConfiguredOptions;
                UpdateNotificationLabel(Sensor.RedAlertSensorEmailOptions, redAlertNotificationStatusLabel);
            }
        }

        /// <summary>
        /// Test pass, test fail and data old use EditSensorEmailOptionsWindow and
        /// SensorEmailOptions instead of the with-messages types. The null and accept handling is
        /// otherwise the same as for the emergency options.
        /// </summary>
        private void EditTestPassNotification()
        {
            SensorEmailOptions testPassOptions = Sensor.TestPassSensorEmailOptions;
            EditSensorEmailOptionsWindow window = new EditSensorEmailOptionsWindow();

            if (testPassOptions == null)
            {
                testPassOptions = new SensorEmailOptions();
                testPassOptions.SensorUniqueID = Sensor.UniqueID;
            }

            window.ConfiguredOptions = testPassOptions;
            window.Title = "Edit Sensor Test Pass Email Options";

            if (window.ShowModal())
            {
                Sensor.TestPassSensorEmailOptions = window.ConfiguredOptions;
                UpdateNotificationLabel(Sensor.TestPassSensorEmailOptions, testPassedNotificationStatusLabel);
            }
        }

        /// <summary>
        /// Follows the same flow as EditTestPassNotification, for the test fail options.
        /// </summary>
        private void EditTestFailNotification()
        {
            SensorEmailOptions testFailOptions = Sensor.TestFailSensorEmailOptions;
            EditSensorEmailOptionsWindow window = new EditSensorEmailOptionsWindow();

            if (testFailOptions == null)
            {
                testFailOptions = new SensorEmailOptions();
                testFailOptions.SensorUniqueID = Sensor.UniqueID;
            }

            window.ConfiguredOptions = testFailOptions;
            window.Title = "Edit Sensor Test Fail Email Options";

            if (window.ShowModal())
            {
                Sensor.TestFailSensorEmailOptions = window.ConfiguredOptions;
                UpdateNotificationLabel(Sensor.TestFailSensorEmailOptions, testFailedNotificationStatusLabel);
            }
        }

        /// <summary>
        /// Follows the same flow as EditTestPassNotification, for the data old options.
        /// </summary>
        private void EditDataOldNotification()
        {
            SensorEmailOptions dataOldOptions = Sensor.DataOldSensorEmailOptions;
            EditSensorEmailOptionsWindow window = new EditSensorEmailOptionsWindow();

            if (dataOldOptions == null)
            {
                dataOldOptions = new SensorEmailOptions();
                dataOldOptions.SensorUniqueID = Sensor.UniqueID;
            }

            window.ConfiguredOptions = dataOldOptions;
            window.Title = "Edit Sensor Data Old Email Options";

            if (window.ShowModal())
            {
                Sensor.DataOldSensorEmailOptions = window.ConfiguredOptions;
                UpdateNotificationLabel(Sensor.DataOldSensorEmailOptions, dataOldNotificationStatusLabel);
            }
        }

        /// <summary>
        /// Resets the label to Disabled in gray, then switches it to Enabled in black only when the
        /// options are non-null and IsEnabled is true, so null counts as disabled.
        /// </summary>
        private void UpdateNotificationLabel(EmailOptions options, Label label)
        {
            label.Content = "Disabled";
            label.Foreground = Brushes.Gray;

            if (options != null && options.IsEnabled)
            {
                label.Content = "Enabled";
                label.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Sets all six status labels from the sensor's current options.
        /// </summary>
        private void DisplayNotificationStatuses()
        {
            UpdateNotificationLabel(Sensor.EmergencySensorEmailOptions, emergencyNotificationStatusLabel);
            UpdateNotificationLabel(Sensor.WarningSensorEmailOptions, warningNotificationStatusLabel);
            UpdateNotificationLabel(Sensor.RedAlertSensorEmailOptions, redAlertNotificationStatusLabel);
            UpdateNotificationLabel(Sensor.TestPassSensorEmailOptions, testPassedNotificationStatusLabel);
            UpdateNotificationLabel(Sensor.TestFailSensorEmailOptions, testFailedNotificationStatusLabel);
            UpdateNotificationLabel(Sensor.DataOldSensorEmailOptions, dataOldNotificationStatusLabel);
        }

        #endregion
    }
}
