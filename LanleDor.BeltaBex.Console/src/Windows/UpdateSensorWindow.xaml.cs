/*
 * Edits one stored sensor, found by the unique ID passed in, in a modal dialog whose controls bind
 * to this window. The Sensor property loads the record once and caches it, so bindings, the six
 * notification editors and UpdateSensor all work on the same object. Each notification editor
 * saves its email options to its own repository as soon as its child dialog is accepted. The
 * sensor row, archive threshold and FTP upload list are written only when OK passes IsValid.
 * Loading refreshes the six status labels and the archive radio buttons from the cached sensor.
 */
using LanleDor.Diagnostics;
using LanleDor.Core.Data;
using LanleDor.Core.Hardware;
using LanleDor.BeltaBex.Core.IO;
using LanleDor.BeltaBex.Console.Windows.Sensors.EmailTimeAllowances;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for UpdateSensorWindow.xaml
    /// </summary>
    public partial class UpdateSensorWindow : Window
    {
        /// <summary>
        /// Cache behind the Sensor property. It stays null until that getter first runs, and
        /// UpdateSensor reads it directly after loading has filled it.
        /// </summary>
        Sensor sensor;

        public UpdateSensorWindow(string uniqueID)
        {
            InitializeComponent();

            // The FTP checkbox starts from whether this ID is already in the configured upload
            // list, and UpdateSensor writes the checkbox state back to that list.
            this.UniqueID = uniqueID;
            this.IsUploadingXmlToFtp = BeltaBexConfiguration.Default.FtpSensorList.Contains(UniqueID);
            this.DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Both steps read the Sensor property, so the record is loaded here at the latest. A
            // failure is passed to ErrorReporting rather than thrown out of the handler.
            try
            {
                DisplayNotificationStatuses();
                LoadArchiveOptions();
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex);
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Enter presses OK without moving focus, so the focused box's text is written to the model first.
                (System.Windows.Input.Keyboard.FocusedElement as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                // The dialog closes only after a successful save. A failed check leaves it open
                // with focus on the offending box, and an exception during save is reported while
                // the dialog stays open.
                if (IsValid())
                {
                    UpdateSensor();
                    this.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex);
            }
        }

        private void isPrimaryCheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DisplayPrimarySensorWarning();
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex);
            }
        }

        private void isArchivingEnabledCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // WPF raises Click after the box has toggled, so the warning appears only when
            // archiving has just been turned off.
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

        private void viewTimeAllowancesButton_Click(object sender, RoutedEventArgs e)
        {
            ViewTimeAllowances();
        }

        /// <summary>
        /// Checks run in the order display name, latitude, longitude and stop at the first failure,
        /// which shows one message and moves focus to that box. Only these three boxes are checked;
        /// other fields are saved as bound.
        /// </summary>
        private bool IsValid()
        {
            if (!UnitReadout.IsDisplayNameValid(displayNameTextBox.Text))
            {
                this.DisplayInputError("This display name supplied is invalid. Display names must be alpha-numeric and may include ' , / \\ _ . & -");
                displayNameTextBox.Focus();
                return false;
            }

            if (!SensorLocation.LatitudeIsValid(latitudeTextBox.Text))
            {
                this.DisplayInputError("A valid latitude must be provided.");
                latitudeTextBox.Focus();
                return false;
            }

            if (!SensorLocation.LongitudeIsValid(longitudeTextBox.Text))
            {
                this.DisplayInputError("A valid longitude must be provided.");
                longitudeTextBox.Focus();
                return false;
            }

            return true;
        }

        private void DisplayPrimarySensorWarning()
        {
            // Click fires after the toggle, so the warning is considered only when the box ends up
            // checked; clearing it never warns.
            if (isPrimaryCheckBox.IsChecked.GetValueOrDefault(false))
            {
                // Other sensors come from a fresh repository read that leaves out this sensor's
                // stored row, so this sensor's enabled state is taken from the form instead.
                var sensors = new SensorRepository().GetSensors().Where(s => s.IsEnabled && s.UniqueID != this.UniqueID);
                // The other stored enabled sensors plus this sensor's own enabled checkbox; for
                // example, this one alone and checked gives 1 and shows no warning.
                var count = sensors.Count() + (isEnabledCheckBox.IsChecked.GetValueOrDefault(false) ? 1 : 0);
                if (count > 1)
                {
                    MessageBox.Show(
                        "Warning! Only check this box if you are receiving data from a single LanleDor sensor. Using this feature while receiving data from multiple sensors could have unintended results.",
                        "Warning",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }
            }
        }

        private void DisplayArchivingDisabledWarning()
        {
            if (!enableArchivingCheckBox.IsChecked.GetValueOrDefault(false))
            {
                MessageBox.Show(
                    "Warning: Disabling archiving will not allow you to view historical storm data at a later date.",
                    "Archiving Disabled",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }

        private void LoadArchiveOptions()
        {
            // Only the two known strings select a radio button. Any other stored value, including
            // null, leaves both buttons as the XAML set them.
            switch (Sensor.ArchiveThreshold)
            {
                case "All":
                    this.isArchivingAllRadioButton.IsChecked = true;
                    break;
                case "Storm":
                    this.isArchivingStormRadioButton.IsChecked = true;
                    break;
            }
        }

        private void SaveArchiveOptions()
        {
            // Reverse of LoadArchiveOptions. If neither button is checked, the existing threshold
            // is kept.
            if (isArchivingAllRadioButton.IsChecked.GetValueOrDefault(false))
            {
                Sensor.ArchiveThreshold = "All";
            }
            else if (isArchivingStormRadioButton.IsChecked.GetValueOrDefault(false))
            {
                Sensor.ArchiveThreshold = "Storm";
            }
        }

        private void UpdateSensor()
        {
            var repository = new SensorRepository();
            
            // The threshold is copied onto the sensor before the UpdateSensor call below, so it is
            // persisted with the row.
            SaveArchiveOptions();
            
            // When the opener requires a single enabled sensor, the others are disabled before
            // this row is written. With the flag off, other sensors are left untouched.
            if (sensor.IsEnabled && IsOnlyOneEnabledUniqueIDAllowed)
            {
                repository.DisableAllBut(this.Sensor.UniqueID);
            }

            repository.UpdateSensor(this.Sensor);

            var ftpSensors = BeltaBexConfiguration.Default.FtpSensorList;

            // Removing before adding keeps the ID from being listed twice; for example, [A, B]
            // saved for A with upload checked becomes [B, A].
            if (IsUploadingXmlToFtp)
            {
                ftpSensors.Remove(this.UniqueID);
                ftpSensors.Add(this.UniqueID);
            }
            else
            {
                ftpSensors.Remove(this.UniqueID);
            }

            // The edited list is assigned back to the setting and saved, after the sensor row has
            // been written.
            BeltaBexConfiguration.Default.FtpSensorList = ftpSensors;
            BeltaBexConfiguration.Default.Save();
        }

        private void BrowseForXmlFolder()
        {
            // The WinForms folder picker is disposed by the using block; Cancel leaves the path
            // box unchanged.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = "Select a folder to store the XML data in.";
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    liveDataFolderPathTextBox.Text = dialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Opens the message-capable editor on the stored emergency options, or on new options tied
        /// to this sensor when none exist. Nothing is written unless the editor is accepted; then
        /// the options are inserted or updated and the label is refreshed.
        /// </summary>
        private void EditEmergencyNotification()
        {
            var options = this.Sensor.EmergencySensorEmailOptions;

            var window = new EditSensorEmailOptionsWithMessagesWindow();

            if (options == null)
            {
                options = new SensorEmailOptionsWithMessages();
                options.SensorUniqueID = Sensor.UniqueID;
            }

            window.ConfiguredOptions = options;
            window.Title = "Edit Sensor Emergency Email Options";

            if (window.ShowModal())
            {
                var repository = new EmergencySensorEmailOptionsRepository();

                // Insert versus update depends on whether the sensor held options before editing,
                // so this test must come before the sensor is given the edited options below.
                if (Sensor.EmergencySensorEmailOptions == null)
                {
                    repository.InsertOptions(options);
                }
                else
                {
                    repository.UpdateOptions(options);
                }

                Sensor.EmergencySensorEmailOptions = window.ConfiguredOptions;
                UpdateNotificationLabel(Sensor.EmergencySensorEmailOptions, emergencyNotificationStatusLabel);

            }
        }

        /// <summary>
        /// Same flow as EditEmergencyNotification, using the warning options repository and status
        /// label.
        /// </summary>
        private void EditWarningNotification()
        {
            var options = this.Sensor.WarningSensorEmailOptions;

            var window = new EditSensorEmailOptionsWithMessagesWindow();

            if (options == null)
            {
                options = new SensorEmailOptionsWithMessages();
                options.SensorUniqueID = Sensor.UniqueID;
            }

            window.ConfiguredOptions = options;
            window.Title = "Edit Sensor Warning Email Options";

            if (window.ShowModal())
            {
                var repository = new WarningSensorEmailOptionsRepository();

                if (Sensor.WarningSensorEmailOptions == null)
                {
                    repository.InsertOptions(options);
                }
                else
                {
                    repository.UpdateOptions(options);
                }

                Sensor.WarningSensorEmailOptions = window.ConfiguredOptions;
                UpdateNotificationLabel(Sensor.WarningSensorEmailOptions, warningNotificationStatusLabel);

            }
        }

        /// <summary>
        /// Same flow as EditEmergencyNotification, using the red alert options repository and
        /// status label.
        /// </summary>
        private void EditRedAlertNotification()
        {
            var options = this.Sensor.RedAlertSensorEmailOptions;

            var window = new EditSensorEmailOptionsWithMessagesWindow();

            if (options == null)
            {
                options = new SensorEmailOptionsWithMessages();
                options.SensorUniqueID = Sensor.UniqueID;
            }

            window.ConfiguredOptions = options;
            window.Title = "Edit Sensor Red Alert Email Options";

            if (window.ShowModal())
            {
                var repository = new RedAlertSensorEmailOptionsRepository();

                if (Sensor.RedAlertSensorEmailOptions == null)
                {
                    repository.InsertOptions(options);
                }
                else
                {
                    repository.UpdateOptions(options);
                }

                Sensor.RedAlertSensorEmailOptions = window.ConfiguredOptions;
                UpdateNotificationLabel(Sensor.RedAlertSensorEmailOptions, redAlertNotificationStatusLabel);

            }
        }

        /// <summary>
        /// Same flow as EditEmergencyNotification, but it uses the plain options editor and the
        /// SensorEmailOptions type with the test pass repository.
        /// </summary>
        private void EditTestPassNotification()
        {
            var options = this.Sensor.TestPassSensorEmailOptions;

            var window = new EditSensorEmailOptionsWindow();

            if (options == null)
            {
                options = new SensorEmailOptions();
                options.SensorUniqueID = Sensor.UniqueID;
            }

            window.ConfiguredOptions = options;
            window.Title = "Edit Sensor Test Pass Email Options";

            if (window.ShowModal())
            {
                var repository = new TestPassSensorEmailOptionsRepository();

                if (Sensor.TestPassSensorEmailOptions == null)
                {
                    repository.InsertOptions(options);
                }
                else
                {
                    repository.UpdateOptions(options);
                }

                Sensor.TestPassSensorEmailOptions = window.ConfiguredOptions;
                UpdateNotificationLabel(Sensor.TestPassSensorEmailOptions, testPassedNotificationStatusLabel);

            }
        }

        /// <summary>
        /// Same flow as EditTestPassNotification, using the test fail repository and status label.
        /// </summary>
        private void EditTestFailNotification()
        {
            var options = this.Sensor.TestFailSensorEmailOptions;

            var window = new EditSensorEmailOptionsWindow();

            if (options == null)
            {
                options = new SensorEmailOptions();
                options.SensorUniqueID = Sensor.UniqueID;
            }

            window.ConfiguredOptions = options;
            window.Title = "Edit Sensor Test Fail Email Options";

            if (window.ShowModal())
            {
                var repository = new TestFailSensorEmailOptionsRepository();

                if (Sensor.TestFailSensorEmailOptions == null)
                {
                    repository.InsertOptions(options);
                }
                else
                {
                    repository.UpdateOptions(options);
                }

                Sensor.TestFailSensorEmailOptions = window.ConfiguredOptions;
                UpdateNotificationLabel(Sensor.TestFailSensorEmailOptions, testFailedNotificationStatusLabel);
            }
        }

        /// <summary>
        /// Same flow as EditTestPassNotification, using the data old repository and status label.
        /// </summary>
        private void EditDataOldNotification()
        {
            var options = this.Sensor.DataOldSensorEmailOptions;

            var window = new EditSensorEmailOptionsWindow();

            if (options == null)
            {
                options = new SensorEmailOptions();
                options.SensorUniqueID = Sensor.UniqueID;
            }

            window.ConfiguredOptions = options;
            window.Title = "Edit Sensor Data Old Email Options";

            if (window.ShowModal())
            {
                var repository = new DataOldSensorEmailOptionsRepository();

                if (Sensor.DataOldSensorEmailOptions == null)
                {
                    repository.InsertOptions(options);
                }
                else
                {
                    repository.UpdateOptions(options);
                }

                Sensor.DataOldSensorEmailOptions = window.ConfiguredOptions;
                UpdateNotificationLabel(Sensor.DataOldSensorEmailOptions, dataOldNotificationStatusLabel);
            }
        }

        /// <summary>
        /// IndexWindow handles time allowances for this sensor ID on its own; its dialog result is
        /// ignored here, and this window saves nothing for it.
        /// </summary>
        private void ViewTimeAllowances()
        {
            var window = new IndexWindow(Sensor.UniqueID);
            window.ShowDialog();
        }

        /// <summary>
        /// Starts at Disabled in gray and switches to Enabled in black only for options that exist
        /// and are enabled, so missing options read as Disabled.
        /// </summary>
        private void UpdateNotificationLabel(EmailOptions options, Label label)
        {
            label.Content = "Disabled";
            label.Foreground = Brushes.Gray;
            if (options != null)
            {
                if (options.IsEnabled)
                {
                    label.Content = "Enabled";
                    label.Foreground = Brushes.Black;
                }
            }
        }

        /// <summary>
        /// Updates the enabled/disabled labels.
        /// </summary>
        private void DisplayNotificationStatuses()
        {
            this.UpdateNotificationLabel(Sensor.EmergencySensorEmailOptions, emergencyNotificationStatusLabel);
            this.UpdateNotificationLabel(Sensor.WarningSensorEmailOptions, warningNotificationStatusLabel);
            this.UpdateNotificationLabel(Sensor.RedAlertSensorEmailOptions, redAlertNotificationStatusLabel);
            this.UpdateNotificationLabel(Sensor.TestPassSensorEmailOptions, testPassedNotificationStatusLabel);
            this.UpdateNotificationLabel(Sensor.TestFailSensorEmailOptions, testFailedNotificationStatusLabel);
            this.UpdateNotificationLabel(Sensor.DataOldSensorEmailOptions, dataOldNotificationStatusLabel);
        }

        public string UniqueID { get; private set; }

        /// <summary>
        /// Loaded through a new repository on first read and then reused, so edits from bindings
        /// and the notification editors collect on one object that UpdateSensor saves. A null
        /// result is not cached, so the next read queries again.
        /// </summary>
        public Sensor Sensor
        {
            get
            {
                if (sensor == null)
                {
                    var repository = new SensorRepository();
                    sensor = repository.GetSensor(UniqueID);
                }

                return sensor;
            }
        }

        /// <summary>
        /// Set by the opener and false by default. When true, saving an enabled sensor disables
        /// every other sensor first.
        /// </summary>
        public bool IsOnlyOneEnabledUniqueIDAllowed { get; set; }

        /// <summary>
        /// Read from configuration on every access; the window stores no copy.
        /// </summary>
        public bool IsFtpEnabled
        {
            get
            {
                return BeltaBexConfiguration.Default.IsUsingXmlToFtp;
            }
        }

        /// <summary>
        /// Set in the constructor from the upload list and written back to that list on save.
        /// </summary>
        public bool IsUploadingXmlToFtp { get; set; }

        /// <summary>
        /// Read from the product license on every access.
        /// </summary>
        public bool IsOutputDataToXmlEnabled
        {
            get
            {
                return LanleDor.IO.Licensing.ProductLicenseMonitor.License.IsXmlAllowed;
            }
        }
    }
}
