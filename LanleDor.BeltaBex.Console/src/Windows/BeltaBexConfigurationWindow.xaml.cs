/*
 * Shows a modal settings dialog that loads BeltaBexConfiguration.Default and the live license into
 * its tabs, checks the input and writes it back. It also offers tools for the background Windows
 * service, log and archive files, serial audio testing, test emails, license renewal and updates.
 * On Loaded, RefreshServiceState and LoadSettings fill the controls. On OK, IsValid must pass
 * before SaveSettings copies every tab into the configuration and calls Save. The window is its
 * own DataContext, so XAML binds to its read-only properties, which mostly query disk, ports or
 * repositories on each read and are refreshed by raising PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LanleDor.Diagnostics;
using LanleDor.IO;
using LanleDor.IO.Diagnostics;
using LanleDor.IO.Licensing;
using LanleDor.IO.Services;
using LanleDor.Communications.Net;
using LanleDor.BeltaBex.Core.IO;
using LanleDor.BeltaBex.Core.Media;
using LanleDor.BeltaBex.DAL;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.BeltaBex.Console.Configuration;
using LanleDor.BeltaBex.Console.Updating;
using LanleDor.BeltaBex.Console.Windows.Media;
using LanleDor.Updating;
using LanleDor.UI;
using LanleDor;
using Environment = System.Environment;

namespace LanleDor.BeltaBex.Console.Windows
{
    public partial class BeltaBexConfigurationWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// LoadCommunicationsTabItem shows this text in the EzGo password box whenever a password
        /// is stored, so the stored password itself is never placed in the control.
        /// </summary>
        private const string PlaceholderPassword = "placeholder"; //Used to display that an EzGo password is saved.

        /// <summary>
        /// Created once in the constructor and passed to every UpdateWindow that StartUpdate opens.
        /// </summary>
        private readonly IUpdateClient updateClient;

        /// <summary>
        /// Handle for the background Windows service. Its Started, Stopped and ServiceError events
        /// are wired in the constructor and drive the progress grids and the start and stop
        /// buttons.
        /// </summary>
        private Service beltaBexService;
        /// <summary>
        /// Working copy of the forward addresses. LoadCommunicationsTabItem takes it from the
        /// configuration, EditForwardAddresses replaces it on OK, and SaveCommunicationsTab writes
        /// it back, so these edits reach the configuration only through the main OK.
        /// </summary>
        private List<string> forwardAddresses;

        public bool IsClosingForUpdate { get; private set; }

        /// <summary>
        /// Lists the log files under AppConfiguration.ProgramDataFolder on each read. No change
        /// notification is raised for it; the log list is refreshed with ForceBind rather than
        /// OnPropertyChanged.
        /// </summary>
        public List<FileInfo> ErrorLogs
        {
            get
            {
                return LogFileErrorListener.GetAvailableLogFiles(AppConfiguration.ProgramDataFolder);
            }
        }

        /// <summary>
        /// Reads the folder path from the text box, not from the configuration, so it reflects a
        /// folder typed or browsed to but not yet saved. Each read scans every subfolder for *.txt
        /// files: with a.txt in the folder and b.txt in a subfolder, both are listed. An empty or
        /// missing folder yields null rather than an empty list. Callers raise PropertyChanged for
        /// Archives after the path changes or a file is deleted.
        /// </summary>
        public List<FileInfo> Archives
        {
            get
            {
                if (!string.IsNullOrEmpty(this.archiveFolderPathTextBox.Text) && Directory.Exists(this.archiveFolderPathTextBox.Text))
                {
                    return Directory.GetFiles(this.archiveFolderPathTextBox.Text, "*.txt", SearchOption.AllDirectories).Select(s => new FileInfo(s)).ToList();
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Names of the serial ports present right now, sorted with the default string comparison,
        /// which is not numeric: COM10 sorts before COM2 because '1' precedes '2'. RefreshPorts
        /// re-reads it.
        /// </summary>
        public string[] SerialPorts
        {
            get
            {
                return SerialPort.GetPortNames().OrderBy(s => s).ToArray();
            }
        }

        /// <summary>
        /// Queries a new SensorRepository on every read and orders the sensors by UniqueID. No code
        /// here raises a change notification for it.
        /// </summary>
        public List<Sensor> Sensors
        {
            get
            {
                SensorRepository repo = new SensorRepository();
                return repo.GetSensors().OrderBy(s => s.UniqueID).ToList();
            }
        }

        /// <summary>
        /// Checks the live text boxes, not the saved configuration, so the email actions and the
        /// license-notification check in IsValid use what is typed now. It ignores the enable
        /// checkbox. Before the window is loaded it returns false without reading the boxes. All
        /// three checks must pass: Uri.CheckHostName must recognise the host (an empty host or one
        /// containing spaces gives Unknown), NetworkHelper must accept the port, and NetworkHelper
        /// must accept the From address.
        /// </summary>
        public bool IsEmailServerConfigured
        {
            get
            {
                if (IsLoaded)
                {
                    if (Uri.CheckHostName(this.emailServerHostNameTextBox.Text) == UriHostNameType.Unknown)
                    {
                        return false;
                    }

                    if (!NetworkHelper.IsPortValid(this.emailServerPortTextBox.Text))
                    {
                        return false;
                    }

                    if (!NetworkHelper.IsEmailAddressValid(this.emailServerFromAddressTextBox.Text))
                    {
                        return false;
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Read from the live license on each access. RefreshLicenseDependentControls raises a
        /// change for this and IsAudioAlertsAllowed after a key change, so the bindings re-read
        /// them.
        /// </summary>
        public bool IsXmlToFtpAllowed
        {
            get
            {
                return ProductLicenseMonitor.License.IsXmlToFtpAllowed;
            }
        }

        /// <summary>
        /// Same pattern as IsXmlToFtpAllowed: re-read from the license each time and refreshed by
        /// RefreshLicenseDependentControls.
        /// </summary>
        public bool IsAudioAlertsAllowed
        {
            get
            {
                return ProductLicenseMonitor.License.IsAudioAlertsAllowed;
            }
        }

        /// <summary>
        /// True only when the license allows more than one sensor. SensorsAllowed of 1 gives false;
        /// 2 gives true.
        /// </summary>
        public bool CanEditOptionsForMultipleSensors
        {
            get
            {
                return ProductLicenseMonitor.License.SensorsAllowed > 1;
            }
        }

        /// <summary>
        /// Loaded fresh from the repository on every read. EditAddressGroups raises a change for it
        /// after its dialog closes with OK, so bound lists pick up the edited groups.
        /// </summary>
        public List<EmailAddressGroup> EmailAddressGroups
        {
            get
            {
                EmailAddressGroupRepository repo = new EmailAddressGroupRepository();
                return repo.GetGroups();
            }
        }

        public BeltaBexConfigurationWindow()
        {
            // InitializeComponent must run first so that the named controls exist before the
            // handlers and properties below touch them.
            InitializeComponent();

            this.DataContext = this;
            // Closing without OK, by the title bar or Esc, drops the in-memory edits as Cancel does.
            this.Closing += (sender, e) => { if (this.DialogResult != true) BeltaBexConfiguration.Default.Load(); };

            // Started, Stopped and ServiceError are the completion signals for BeginStart and
            // BeginStop. Each handler hides the progress grids and re-reads the service state.
            this.beltaBexService = new Service("BeltaBex");
            this.beltaBexService.Started += BeltaBexService_Started;
            this.beltaBexService.Stopped += BeltaBexService_Stopped;
            this.beltaBexService.ServiceError += BeltaBexService_ServiceError;

            this.forwardAddresses = new List<string>();

            this.updateClient = new WebUpdateClient(null);
        }

        /// <summary>
        /// Exceptions from starting the service go to ErrorReporting instead of escaping the click
        /// handler. The same pattern guards the other handlers that touch files, the service, the
        /// license or updates.
        /// </summary>
        private void startServiceButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StartService();
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        private void stopServiceButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StopService();
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the control updates on the window's own thread whichever thread
        /// raises the event, because WPF controls may only be touched from the thread that owns
        /// them.
        /// </summary>
        private void BeltaBexService_Stopped(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
                {
                    this.stopProgressGrid.Visibility = System.Windows.Visibility.Hidden;
                    RefreshServiceState();
                })
            );
        }

        private void BeltaBexService_Started(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
                {
                    this.startProgressGrid.Visibility = System.Windows.Visibility.Hidden;
                    RefreshServiceState();
                })
            );
        }

        /// <summary>
        /// Both progress grids are hidden because the error may follow either a start or a stop.
        /// RefreshServiceState then enables whichever button fits the actual state.
        /// </summary>
        private void BeltaBexService_ServiceError(object sender, ServiceErrorEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
                {
                    ErrorReporting.GetResponse(e.Exception, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);

                    this.startProgressGrid.Visibility = System.Windows.Visibility.Hidden;
                    this.stopProgressGrid.Visibility = System.Windows.Visibility.Hidden;

                    RefreshServiceState();
                })
            );
        }

        private void refreshLogButton_Click(object sender, RoutedEventArgs e)
        {
            this.errorLogsListView.ForceBind();
        }

        private void deleteLogButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DeleteSelectedLogFile();
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        private void openLogButton_Click(object sender, RoutedEventArgs e)
        {
            OpenSelectedLogFile();
        }

        private void emailLogButton_Click(object sender, RoutedEventArgs e)
        {
            EmailSelectedLogFile();
        }

        /// <summary>
        /// Archives rescans the folder on every read, so raising the change is enough to refresh
        /// the list.
        /// </summary>
        private void refreshArchivesButton_Click(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Archives"));
        }

        private void deleteArchiveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DeleteSelectedArchiveFile();
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        private void openArchiveButton_Click(object sender, RoutedEventArgs e)
        {
            OpenSelectedArchiveFile();
        }

        private void emailArchiveButton_Click(object sender, RoutedEventArgs e)
        {
            EmailSelectedArchiveFile();
        }

        private void refreshServiceStatusButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshServiceState();
        }

        private void browseForArchiveFolderButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseForArchiveFolder();
        }

        private void editAudioAlertGroupsButton_Click(object sender, RoutedEventArgs e)
        {
            EditAudioAlertGroups();
        }

        /// <summary>
        /// The audio port is checked here rather than in TestDAP. An UnauthorizedAccessException,
        /// the usual sign that another program holds the port open, gets a short message; any other
        /// failure shows the full exception text.
        /// </summary>
        private void testPortButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dapComPortComboBox.IsItemSelected())
                {
                    TestDAP();
                }
                else
                {
                    MessageBox.Show("A serial port to test must be selected.", "Select a Serial Port", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (UnauthorizedAccessException)
            {
                MessageBox.Show("The serial port could not be opened because it may be in use by another application.", "Cannot Open Port", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Unable to Test Port", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void viewArchiveGroupsButton_Click(object sender, RoutedEventArgs e)
        {
            EditArchiveGroups();
        }

        private void editForwardingAddressesButton_Click(object sender, RoutedEventArgs e)
        {
            EditForwardAddresses();
        }

        /// <summary>
        /// The settings are checked first because TestEmailSettings parses the port with int.Parse
        /// and builds MailAddress objects from the From address.
        /// </summary>
        private void testEmailServerButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsEmailServerConfigured)
            {
                try
                {
                    TestEmailSettings();
                }
                catch (Exception ex)
                {
                    // SmtpClient failures often carry the useful detail in an inner exception, so
                    // its message is appended. For example, an SmtpException wrapping a socket
                    // error shows both messages, separated by a blank line.
                    string message = ex.Message + (ex.InnerException == null ? string.Empty : "\n\nInner Exception: " + ex.InnerException.Message);

                    MessageBox.Show("Error: " + message, "Test Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                string message = "Unable to test email server. A valid host name, port, and 'From Address' must be supplied first.";
                string caption = "Invalid Server Settings";

                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The account ID must be a GUID here because RenewLicenseKey passes it to the Guid
        /// constructor, which throws on any other text.
        /// </summary>
        private void manualRenewLicenseButton_Click(object sender, RoutedEventArgs e)
        {
            if (StringUtilities.IsGuid(this.publicKeyTextBox.Text))
            {
                try
                {
                    RenewLicenseKey();
                }
                catch (Exception ex)
                {
                    ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
                }
            }
            else
            {
                MessageBox.Show("The license renewal account ID is invalid.", "Invalid Account ID", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void checkForUpdatesButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StartUpdate();
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        /// <summary>
        /// The sound dialog's result is stored in BeltaBexConfiguration.Default only when the
        /// dialog closes with OK, and the status label is then redrawn to match. A cancelled sound
        /// dialog changes nothing here.
        /// </summary>
        private void configureAllClearSoundButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditSoundWindow window = new EditSoundWindow();
                window.LoadAlertSoundParams(BeltaBexConfiguration.Default.AllClearSoundParams);

                if (window.ShowModal())
                {
                    BeltaBexConfiguration.Default.AllClearSoundParams = window.AlertSoundParams;

                    this.allClearSoundStatusLabel.Content = (BeltaBexConfiguration.Default.AllClearSoundParams.IsEnabled ? "Enabled" : "Disabled");
                }
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.UI, UserDamageLevel.Normal);
            }
        }

        /// <summary>
        /// Same flow as the all-clear sound, applied to WarningSoundParams and its label.
        /// </summary>
        private void configureWarningSoundButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditSoundWindow window = new EditSoundWindow();
                window.LoadAlertSoundParams(BeltaBexConfiguration.Default.WarningSoundParams);

                if (window.ShowModal())
                {
                    BeltaBexConfiguration.Default.WarningSoundParams = window.AlertSoundParams;

                    this.warningSoundStatusLabel.Content = (BeltaBexConfiguration.Default.WarningSoundParams.IsEnabled ? "Enabled" : "Disabled");
                }
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.UI, UserDamageLevel.Normal);
            }
        }

        /// <summary>
        /// Same flow as the all-clear sound, applied to RedAlertSoundParams and its label.
        /// </summary>
        private void configureRedAlertSoundButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditSoundWindow window = new EditSoundWindow();
                window.LoadAlertSoundParams(BeltaBexConfiguration.Default.RedAlertSoundParams);

                if (window.ShowModal())
                {
                    BeltaBexConfiguration.Default.RedAlertSoundParams = window.AlertSoundParams;

                    this.redAlertSoundStatusLabel.Content = (BeltaBexConfiguration.Default.RedAlertSoundParams.IsEnabled ? "Enabled" : "Disabled");
                }
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.UI, UserDamageLevel.Normal);
            }
        }

        private void refreshPortsButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshPorts();
        }

        /// <summary>
        /// IsValid runs first and shows its own message on failure, leaving the dialog open.
        /// Setting DialogResult to true closes the modal window and stops the Closing handler from
        /// reloading. If SaveSettings throws, DialogResult stays unset, so the partly updated
        /// in-memory configuration is reloaded when the window later closes.
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsValid())
            {
                try
                {
                    SaveSettings();
                    this.DialogResult = true;
                }
                catch (Exception ex)
                {
                    ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
                }
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The sound dialogs write their results straight into BeltaBexConfiguration.Default
            // before OK is pressed. Reloading here throws away those in-memory edits, so Cancel
            // leaves the saved settings as they were.
            BeltaBexConfiguration.Default.Load();
            Close();
        }

        /// <summary>
        /// The service state is read before the settings. If RefreshServiceState throws,
        /// LoadSettings is skipped and the tabs stay unfilled.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                RefreshServiceState();
                LoadSettings();
            }
            catch (Exception ex)
            { 
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        private void editAddressesButton_Click(object sender, RoutedEventArgs e)
        {
            EditEmailAddresses();
        }

        private void editAddressGroupsButton_Click(object sender, RoutedEventArgs e)
        {
            EditAddressGroups();
        }

        private void editMessagesButton_Click(object sender, RoutedEventArgs e)
        {
            EditMessages();
        }

        private void editEmailSensorGroupsButton_Click(object sender, RoutedEventArgs e)
        {
            EditEmailSensorGroups();
        }

        private void configureSoundTimeConstraintsButton_Click(object sender, RoutedEventArgs e)
        {
            ConfigureSoundTimeConstraints();
        }

        private void EditEmailAddresses()
        {
            EmailAddressesWindow window = new EmailAddressesWindow();
            window.ShowDialog();
        }

        /// <summary>
        /// This group editor is the only one here that triggers a refresh of EmailAddressGroups,
        /// and it does so only when closed with OK.
        /// </summary>
        private void EditAddressGroups()
        {
            EmailAddressGroupsWindow window = new EmailAddressGroupsWindow();

            if (window.ShowModal())
            {
                OnPropertyChanged(new PropertyChangedEventArgs("EmailAddressGroups"));
            }
        }

        private void EditMessages()
        {
            EmailMessagesWindow window = new EmailMessagesWindow();
            window.ShowDialog();
        }

        private void EditEmailSensorGroups()
        {
            EmailSensorGroupsWindow window = new EmailSensorGroupsWindow();
            window.ShowDialog();
        }

        /// <summary>
        /// When the service is not installed, both buttons are disabled. Otherwise exactly one of
        /// start and stop is enabled, matching IsRunning.
        /// </summary>
        private void RefreshServiceState()
        {
            if (this.beltaBexService.IsInstalled)
            {
                this.serviceStatusLabel.Content = (this.beltaBexService.IsRunning ? "Yes" : "No");

                this.stopServiceButton.IsEnabled = this.beltaBexService.IsRunning;
                this.startServiceButton.IsEnabled = !this.beltaBexService.IsRunning;
            }
            else
            {
                this.serviceStatusLabel.Content = "Not Installed";

                this.stopServiceButton.IsEnabled = false;
                this.startServiceButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Nothing happens while the service is busy with an earlier request. Otherwise the
        /// progress grid stays visible and the start button disabled until BeltaBexService_Started
        /// or BeltaBexService_ServiceError hides the grid and RefreshServiceState resets the
        /// buttons.
        /// </summary>
        private void StartService()
        {
            if (!this.beltaBexService.IsBusy)
            {
                this.startProgressGrid.Visibility = System.Windows.Visibility.Visible;
                this.startServiceButton.IsEnabled = false;

                this.beltaBexService.BeginStart();
            }
        }

        /// <summary>
        /// Mirror of StartService: the stop progress grid stays visible until the Stopped or
        /// ServiceError handler runs.
        /// </summary>
        private void StopService()
        {
            if (!this.beltaBexService.IsBusy)
            {
                this.stopProgressGrid.Visibility = System.Windows.Visibility.Visible;
                this.stopServiceButton.IsEnabled = false;

                this.beltaBexService.BeginStop();
            }
        }

        /// <summary>
        /// The selections are read before ForceBind and set again afterwards, so reloading the port
        /// lists keeps the user's choice. A port that has disappeared cannot be reselected, and
        /// that box is left without a selection.
        /// </summary>
        private void RefreshPorts()
        {
            string selectedDataPort = this.comPortComboBox.SelectedValue as string;
            string selectedAudioPort = this.dapComPortComboBox.SelectedValue as string;

            this.comPortComboBox.ForceBind();
            this.comPortComboBox.SelectedValue = selectedDataPort;

            this.dapComPortComboBox.ForceBind();
            this.dapComPortComboBox.SelectedValue = selectedAudioPort;
        }

        /// <summary>
        /// The selected value is used as the file path. After deletion the list is refreshed with
        /// ForceBind, the same call the refresh button makes.
        /// </summary>
        private void DeleteSelectedLogFile()
        {
            if (this.errorLogsListView.IsItemSelected())
            {
                MessageBoxResult result = MessageBox.Show("Are you sure you wish to delete this error log? This action cannot be undone.", "Delete Log?", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    File.Delete(this.errorLogsListView.SelectedValue as string);
                    this.errorLogsListView.ForceBind();
                }
            }
        }

        /// <summary>
        /// Process.Start on a file path opens it with the program the shell associates with its
        /// type. A path that no longer exists is ignored without a message.
        /// </summary>
        private void OpenSelectedLogFile()
        {
            if (this.errorLogsListView.IsItemSelected())
            {
                string logPath = this.errorLogsListView.SelectedValue as string;

                if (File.Exists(logPath))
                {
                    System.Diagnostics.Process.Start(logPath);
                }
            }
        }

        private void EmailSelectedLogFile()
        {
            if (this.errorLogsListView.IsItemSelected())
            {
                EmailFileWindow window = new EmailFileWindow(this.errorLogsListView.SelectedValue as string);
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Unlike the log list, the archive list is refreshed by raising a change for Archives,
        /// which rescans the folder named in the text box.
        /// </summary>
        private void DeleteSelectedArchiveFile()
        {
            if (this.archivesListView.IsItemSelected())
            {
                MessageBoxResult result = MessageBox.Show("Are you sure you wish to delete this archive? This action cannot be undone.", "Delete Archive?", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    File.Delete(this.archivesListView.SelectedValue as string);
                    OnPropertyChanged(new PropertyChangedEventArgs("Archives"));
                }
            }
        }

        /// <summary>
        /// The path is wrapped in quotes so that a path containing spaces reaches the viewer tool
        /// as one argument; C:\Data\My Archives\a.txt is passed as "C:\Data\My Archives\a.txt".
        /// </summary>
        private void OpenSelectedArchiveFile()
        {
            if (this.archivesListView.IsItemSelected())
            {
                string archivePath = this.archivesListView.SelectedValue as string;


                if (File.Exists(AppConfiguration.ArchiveToolPath))
                {
                    System.Diagnostics.Process.Start(AppConfiguration.ArchiveToolPath, string.Format("\"{0}\"", archivePath));
                }
                else
                {
                    MessageBox.Show("Unable to view any archives. Archive Viewer tool could not be found.", "Archive Viewer Not Found", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// The email-server check comes before the selection check, so with no server configured
        /// the error appears even when no archive is selected.
        /// </summary>
        private void EmailSelectedArchiveFile()
        {
            if (IsEmailServerConfigured)
            {
                if (this.archivesListView.IsItemSelected())
                {
                    EmailFileWindow window = new EmailFileWindow(this.archivesListView.SelectedValue as string);
                    window.ShowDialog();
                }
            }
            else
            {
                MessageBox.Show("Unable to send archive via email. Email server is not configured. Please configure the email server before attempting to send an archive.", "Email Server Not Configured", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Called once from Window_Loaded. It fills every tab from BeltaBexConfiguration.Default
        /// and the live license.
        /// </summary>
        private void LoadSettings()
        {
            LoadAdminTabItem();
            LoadCommunicationsTabItem();
            LoadEmailTabItem();
            LoadFilesTabItem();
            LoadLicensingTab();
            LoadUpdatesTab();
        }

        private void LoadAdminTabItem()
        {
            this.useMainPasswordCheckBox.IsChecked = BeltaBexConfiguration.Default.IsLockingSensitiveOps;
            this.mainPasswordPasswordBox.Password = BeltaBexConfiguration.Default.MainPassword;
        }

        /// <summary>
        /// The two radio buttons follow DataReceiveMethod; with any other method, neither is
        /// checked. The serial port and the UDP address are both filled regardless, so the unused
        /// one survives a switch of method.
        /// </summary>
        private void LoadCommunicationsTabItem()
        {
            this.comPortRadioButton.IsChecked = (BeltaBexConfiguration.Default.DataReceiveMethod == DataReceptionMethod.SerialPort);
            this.comPortComboBox.Text = BeltaBexConfiguration.Default.SerialPort;

            this.useLanAddressRadioButton.IsChecked = (BeltaBexConfiguration.Default.DataReceiveMethod == DataReceptionMethod.UdpPacket);
            this.lanAddressTextBox.Text = BeltaBexConfiguration.Default.UdpAddress.ToString();
            this.clientConnectionIPTextBox.Text = BeltaBexConfiguration.Default.ClientConnectionsAddress;

            this.enableReportToLanleDorCheckBox.IsChecked = BeltaBexConfiguration.Default.IsReportingToLanleDor;
            // ReportServerIndex is a position in the combo box, so reordering the XAML items
            // changes which server a saved index selects.
            this.reportServerComboBox.SelectedIndex = BeltaBexConfiguration.Default.ReportServerIndex;

            this.enableForwardingCheckBox.IsChecked = BeltaBexConfiguration.Default.IsForwardingData;
            this.forwardAddresses = BeltaBexConfiguration.Default.ForwardAddresses;

            this.enableGpsiServerCheckBox.IsChecked = BeltaBexConfiguration.Default.IsUsingGpsiNotification;
            this.gpsiServerSiteIDTextBox.Text = BeltaBexConfiguration.Default.GpsiSiteId.ToString();
            this.gpsiServerUsernameTextBox.Text = BeltaBexConfiguration.Default.GpsiUserName;
            this.gpsiUniqueIdComboBox.SelectedValue = BeltaBexConfiguration.Default.GpsiUniqueID;

            this.enableEzGoAlertsCheckBox.IsChecked = BeltaBexConfiguration.Default.IsUsingEzGoNotification;
            this.ezGoServerSiteIDTextBox.Text = BeltaBexConfiguration.Default.EzGoSiteID.ToString();
            this.ezGoServerUsernameTextBox.Text = BeltaBexConfiguration.Default.EzGoUserName;
            this.ezGoServerPasswordTextBox.Password = string.IsNullOrEmpty(BeltaBexConfiguration.Default.EzGoPassword) ? string.Empty : PlaceholderPassword;
            this.ezGoUniqueIdComboBox.SelectedValue = BeltaBexConfiguration.Default.EzGoUniqueID;

            this.allClearSoundStatusLabel.Content = (BeltaBexConfiguration.Default.AllClearSoundParams.IsEnabled ? "Enabled" : "Disabled");
            this.warningSoundStatusLabel.Content = (BeltaBexConfiguration.Default.WarningSoundParams.IsEnabled ? "Enabled" : "Disabled");
            this.redAlertSoundStatusLabel.Content = (BeltaBexConfiguration.Default.RedAlertSoundParams.IsEnabled ? "Enabled" : "Disabled");
        }

        private void LoadEmailTabItem()
        {
            this.enableEmailServerCheckBox.IsChecked = BeltaBexConfiguration.Default.IsUsingEmailNotification;
            this.emailServerHostNameTextBox.Text = BeltaBexConfiguration.Default.MailServerAddress;
            this.emailServerPortTextBox.Text = BeltaBexConfiguration.Default.MailServerPort.ToString();
            this.enableEmailServerSslCheckBox.IsChecked = BeltaBexConfiguration.Default.IsMailServerUsingSsl;
            this.hideRecipientsCheckBox.IsChecked = BeltaBexConfiguration.Default.HideEmailRecipients;
            this.emailServerUsernameTextBox.Text = BeltaBexConfiguration.Default.MailServerUserName;
            this.emailServerPasswordTextBox.Password = BeltaBexConfiguration.Default.MailServerPassword;
            this.emailServerFromAddressTextBox.Text = BeltaBexConfiguration.Default.MailServerSendAs;
        }

        private void LoadFilesTabItem()
        {
            this.archiveFolderPathTextBox.Text = BeltaBexConfiguration.Default.ArchiveFolderPath;
            this.enableFtpServerCheckBox.IsChecked = BeltaBexConfiguration.Default.IsUsingXmlToFtp;
            this.ftpServerHostNameTextBox.Text = BeltaBexConfiguration.Default.FtpServerAddress;
            this.ftpServerPortTextBox.Text = BeltaBexConfiguration.Default.FtpServerPort.ToString();
            this.ftpServerUsernameTextBox.Text = BeltaBexConfiguration.Default.FtpServerUsername;
            this.ftpServerPasswordBox.Password = BeltaBexConfiguration.Default.FtpServerPassword;

            // Maps the stored interval to a combo position: 0 to item 0, 5 to item 1 and 10 to
            // item 2. Any other stored value matches no case and leaves the current selection as
            // it is. SaveFilesTab applies the reverse mapping.
            switch (BeltaBexConfiguration.Default.FtpUploadInterval)
            {
                case 0:
                    this.ftpServerUploadIntervalComboBox.SelectedIndex = 0;
                    break;
                case 5:
                    this.ftpServerUploadIntervalComboBox.SelectedIndex = 1;
                    break;
                case 10:
                    this.ftpServerUploadIntervalComboBox.SelectedIndex = 2;
                    break;
            }

            // Raised after the folder text is set, because Archives reads the path from the text
            // box.
            OnPropertyChanged(new PropertyChangedEventArgs("Archives"));
        }

        private void LoadLicensingTab()
        {
            // The key box shows the key of the live license, not a configuration value.
            // SaveLicensingTab writes it back through ChangeKey.
            this.licenseKeyTextBox.Text = ProductLicenseMonitor.License.Key;
            this.enableAutomaticLicenseRenewalCheckBox.IsChecked = BeltaBexConfiguration.Default.LicenseAutoRenewal;
            this.publicKeyTextBox.Text = BeltaBexConfiguration.Default.LicenseAutoRenewalAccountId;
            this.enableLicenseExpirationNotificationCheckBox.IsChecked = BeltaBexConfiguration.Default.UseEmailForLicensing;
            this.licenseExpirationNotificationEmailAddressGroupComboBox.SelectedValue = BeltaBexConfiguration.Default.LicenseEmailGroupName;
        }

        private void LoadUpdatesTab()
        {
            // A stored option outside these three cases leaves all three radio buttons as they
            // are.
            switch (BeltaBexConfiguration.Default.UpdateCheckOption)
            {
                case UpdateCheckOption.NoUpdate:
                    this.neverCheckForUpdatesRadioButton.IsChecked = true;
                    break;
                case UpdateCheckOption.UpdateAtHour:
                    this.checkForUpdatesAtHourRadioButton.IsChecked = true;
                    break;
                case UpdateCheckOption.UpdateAtStartup:
                    this.checkForUpdatesOnStartupRadioButton.IsChecked = true;
                    break;
            }

            // The hour is used directly as the combo index, so item n must stand for hour n.
            // SaveUpdatesTab reads the index back as the hour.
            this.updateHourComboBox.SelectedIndex = BeltaBexConfiguration.Default.UpdateCheckHour;
        }

        /// <summary>
        /// Each Save*Tab writes into BeltaBexConfiguration.Default, and only the final Save persists
        /// the values. An int.Parse failure on a port or site ID throws before Save, and
        /// okButton_Click reports it and keeps the dialog open.
        /// </summary>
        private void SaveSettings()
        {
            SaveAdministrationTab();
            SaveCommunicationsTab();
            SaveEmailTab();
            SaveFilesTab();
            SaveGpsiTab();
            SaveEzGoTab();
            SaveLicensingTab();
            SaveUpdatesTab();

            BeltaBexConfiguration.Default.Save();
        }

        private void SaveAdministrationTab()
        {
            // GetValueOrDefault(false) treats an indeterminate checkbox as unchecked; the Save*Tab
            // methods use it throughout.
            BeltaBexConfiguration.Default.IsLockingSensitiveOps = this.useMainPasswordCheckBox.IsChecked.GetValueOrDefault(false);
            BeltaBexConfiguration.Default.MainPassword = this.mainPasswordPasswordBox.Password;
        }

        private void SaveCommunicationsTab()
        {
            // If neither radio button is checked, DataReceiveMethod keeps its earlier value.
            if (this.comPortRadioButton.IsChecked.GetValueOrDefault(false))
            {
                BeltaBexConfiguration.Default.DataReceiveMethod = DataReceptionMethod.SerialPort;
            }
            else if (this.useLanAddressRadioButton.IsChecked.GetValueOrDefault(false))
            {
                BeltaBexConfiguration.Default.DataReceiveMethod = DataReceptionMethod.UdpPacket;
            }

            BeltaBexConfiguration.Default.SerialPort = this.comPortComboBox.Text;
            BeltaBexConfiguration.Default.UdpAddress = this.lanAddressTextBox.Text;
            BeltaBexConfiguration.Default.ClientConnectionsAddress = this.clientConnectionIPTextBox.Text;
            BeltaBexConfiguration.Default.IsReportingToLanleDor = this.enableReportToLanleDorCheckBox.IsChecked.GetValueOrDefault(false);
            BeltaBexConfiguration.Default.ReportServerIndex = this.reportServerComboBox.SelectedIndex;
            BeltaBexConfiguration.Default.IsForwardingData = this.enableForwardingCheckBox.IsChecked.GetValueOrDefault(false);
            BeltaBexConfiguration.Default.ForwardAddresses = this.forwardAddresses;
        }

        private void SaveEmailTab()
        {
            BeltaBexConfiguration.Default.IsUsingEmailNotification = this.enableEmailServerCheckBox.IsChecked.GetValueOrDefault(false);
            BeltaBexConfiguration.Default.MailServerAddress = this.emailServerHostNameTextBox.Text;
            BeltaBexConfiguration.Default.MailServerPort = int.Parse(this.emailServerPortTextBox.Text);
            BeltaBexConfiguration.Default.IsMailServerUsingSsl = this.enableEmailServerSslCheckBox.IsChecked.GetValueOrDefault(false);
            BeltaBexConfiguration.Default.HideEmailRecipients = this.hideRecipientsCheckBox.IsChecked.GetValueOrDefault(false);
            BeltaBexConfiguration.Default.MailServerUserName = this.emailServerUsernameTextBox.Text;
            BeltaBexConfiguration.Default.MailServerPassword = this.emailServerPasswordTextBox.Password;
            BeltaBexConfiguration.Default.MailServerSendAs = this.emailServerFromAddressTextBox.Text;
        }

        private void SaveFilesTab()
        {
            BeltaBexConfiguration.Default.ArchiveFolderPath = this.archiveFolderPathTextBox.Text;
            BeltaBexConfiguration.Default.IsUsingXmlToFtp = this.enableFtpServerCheckBox.IsChecked.GetValueOrDefault(false);
            BeltaBexConfiguration.Default.FtpServerAddress = this.ftpServerHostNameTextBox.Text;
            BeltaBexConfiguration.Default.FtpServerPort = int.Parse(this.ftpServerPortTextBox.Text);
            BeltaBexConfiguration.Default.FtpServerUsername = this.ftpServerUsernameTextBox.Text;
            BeltaBexConfiguration.Default.FtpServerPassword = this.ftpServerPasswordBox.Password;

            // Reverse of the LoadFilesTabItem mapping: item 1 gives 5 and item 2 gives 10. Item 0,
            // or no selection (index -1), gives 0.
            switch (ftpServerUploadIntervalComboBox.SelectedIndex)
            {
                case 1:
                    BeltaBexConfiguration.Default.FtpUploadInterval = 5;
                    break;
                case 2:
                    BeltaBexConfiguration.Default.FtpUploadInterval = 10;
                    break;
                default:
                    BeltaBexConfiguration.Default.FtpUploadInterval = 0;
                    break;
            }
        }

        private void SaveGpsiTab()
        {
            BeltaBexConfiguration.Default.IsUsingGpsiNotification = this.enableGpsiServerCheckBox.IsChecked.GetValueOrDefault(false);
            BeltaBexConfiguration.Default.GpsiSiteId = int.Parse(this.gpsiServerSiteIDTextBox.Text);
            BeltaBexConfiguration.Default.GpsiUserName = this.gpsiServerUsernameTextBox.Text;
            // SelectedValue as string yields null when nothing is selected, so a cleared selection
            // is stored as null. The EzGo and license-group selections behave the same way.
            BeltaBexConfiguration.Default.GpsiUniqueID = this.gpsiUniqueIdComboBox.SelectedValue as string;

            if (!string.IsNullOrEmpty(this.gpsiServerPasswordTextBox.Password))
            {
                BeltaBexConfiguration.Default.GpsiPassword = this.gpsiServerPasswordTextBox.Password;
            }
        }

        private void SaveEzGoTab()
        {
            BeltaBexConfiguration.Default.IsUsingEzGoNotification = this.enableEzGoAlertsCheckBox.IsChecked.GetValueOrDefault(false);
            BeltaBexConfiguration.Default.EzGoSiteID = int.Parse(this.ezGoServerSiteIDTextBox.Text);
            BeltaBexConfiguration.Default.EzGoUserName = this.ezGoServerUsernameTextBox.Text;
            BeltaBexConfiguration.Default.EzGoUniqueID = this.ezGoUniqueIdComboBox.SelectedValue as string;

            // The password is written only when the box holds something other than
            // PlaceholderPassword. An unchanged box or an emptied one keeps the stored password,
            // and this method never clears it.
            if (!string.IsNullOrEmpty(this.ezGoServerPasswordTextBox.Password) && this.ezGoServerPasswordTextBox.Password != PlaceholderPassword)
            {
                BeltaBexConfiguration.Default.EzGoPassword = this.ezGoServerPasswordTextBox.Password;
            }
        }

        private void SaveLicensingTab()
        {
            // The key goes straight to the live license through ChangeKey rather than into
            // BeltaBexConfiguration.Default. IsValid has already checked it with
            // ProductLicense.IsKeyValid.
            ProductLicenseMonitor.License.ChangeKey(this.licenseKeyTextBox.Text);
            BeltaBexConfiguration.Default.LicenseAutoRenewal = this.enableAutomaticLicenseRenewalCheckBox.IsChecked.Value;
            BeltaBexConfiguration.Default.LicenseAutoRenewalAccountId = this.publicKeyTextBox.Text;
            BeltaBexConfiguration.Default.UseEmailForLicensing = this.enableLicenseExpirationNotificationCheckBox.IsChecked.GetValueOrDefault(false);
            // A null group name is rejected by IsValid only when expiration notification is
            // enabled.
            BeltaBexConfiguration.Default.LicenseEmailGroupName = this.licenseExpirationNotificationEmailAddressGroupComboBox.SelectedValue as string;
        }

        private void SaveUpdatesTab()
        {
            // If no radio button is checked, UpdateCheckOption keeps its earlier value.
            if (this.neverCheckForUpdatesRadioButton.IsChecked.GetValueOrDefault(false))
            {
                BeltaBexConfiguration.Default.UpdateCheckOption = UpdateCheckOption.NoUpdate;
            }
            else if (this.checkForUpdatesAtHourRadioButton.IsChecked.GetValueOrDefault(false))
            {
                BeltaBexConfiguration.Default.UpdateCheckOption = UpdateCheckOption.UpdateAtHour;
            }
            else if (this.checkForUpdatesOnStartupRadioButton.IsChecked.GetValueOrDefault(false))
            {
                BeltaBexConfiguration.Default.UpdateCheckOption = UpdateCheckOption.UpdateAtStartup;
            }

            BeltaBexConfiguration.Default.UpdateCheckHour = this.updateHourComboBox.SelectedIndex;
        }

        /// <summary>
        /// Uses the Windows Forms folder dialog, which the using block disposes. The chosen path
        /// goes through FileHelper.MapUNCPath before it is shown. A change to Archives is raised
        /// because the archive list reads this text box.
        /// </summary>
        private void BrowseForArchiveFolder()
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = "Choose a folder to store archives in.";
                dialog.ShowNewFolderButton = true;

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.archiveFolderPathTextBox.Text = FileHelper.MapUNCPath(dialog.SelectedPath);
                    OnPropertyChanged(new PropertyChangedEventArgs("Archives"));
                }
            }
        }

        /// <summary>
        /// The dialog starts from the current working list. Only OK replaces the field, with a new
        /// List built from window.Addresses, so a cancelled dialog leaves the field untouched.
        /// </summary>
        private void EditForwardAddresses()
        {
            ForwardAddressesWindow window = new ForwardAddressesWindow(this.forwardAddresses);

            if (window.ShowModal())
            {
                this.forwardAddresses = window.Addresses.ToList();
            }
        }

        private void EditArchiveGroups()
        {
            ArchiveGroupsWindow window = new ArchiveGroupsWindow();
            window.ShowDialog();
        }

        private void EditAudioAlertGroups()
        {
            AudioAlertGroupsWindow window = new AudioAlertGroupsWindow();
            window.ShowDialog();
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure, which is shown through
        /// DisplayInputError. A feature that is switched off skips its checks, except the license
        /// key, which is always validated.
        /// </summary>
        private bool IsValid()
        {
            //Make sure the main password is set if being used
            if (this.useMainPasswordCheckBox.IsChecked.GetValueOrDefault(false))
            {
                if (string.IsNullOrEmpty(this.mainPasswordPasswordBox.Password))
                {
                    this.DisplayInputError("A valid main password must be supplied.");
                    return false;
                }
            }

            //Make sure the correct info is entered for the data communication method used
            if (this.comPortRadioButton.IsChecked.GetValueOrDefault(false))
            {
                if (!this.comPortComboBox.IsItemSelected())
                {
                    this.DisplayInputError("A COM port to receive data on must be selected.");
                    return false;
                }
            }
            else if (this.useLanAddressRadioButton.IsChecked.GetValueOrDefault(false))
            {
                // Uri.CheckHostName accepts an IPv4 address, an IPv6 address or a DNS-style name,
                // so a dotted address or a plain host name passes. An empty box or text with
                // spaces returns Unknown.
                if (Uri.CheckHostName(this.lanAddressTextBox.Text) == UriHostNameType.Unknown)
                {
                    this.DisplayInputError("The LAN IP address entered is not a valid IP address.");
                    return false;
                }
            }

            if (this.enableReportToLanleDorCheckBox.IsChecked.GetValueOrDefault(false))
            {
                if (!this.reportServerComboBox.IsItemSelected())
                {
                    this.DisplayInputError("A LanleDor server must be selected to report data to.");
                    return false;
                }
            }

            if (this.enableEmailServerCheckBox.IsChecked.GetValueOrDefault(false))
            {
                if (Uri.CheckHostName(this.emailServerHostNameTextBox.Text) == UriHostNameType.Unknown)
                {
                    this.DisplayInputError("The address of the email server is invalid.");
                    return false;
                }

                if (!NetworkHelper.IsPortValid(this.emailServerPortTextBox.Text))
                {
                    this.DisplayInputError("The port to contact the email server on is invalid.");
                    return false;
                }

                if (!NetworkHelper.IsEmailAddressValid(this.emailServerFromAddressTextBox.Text))
                {
                    this.DisplayInputError("The 'From Address' to send alert emails from is invalid.");
                    return false;
                }
            }

            if (!ProductLicense.IsKeyValid(this.licenseKeyTextBox.Text))
            {
                this.DisplayInputError("The license key entered is not valid.");
                return false;
            }

            if (this.enableAutomaticLicenseRenewalCheckBox.IsChecked.GetValueOrDefault(false))
            {
                if (!StringUtilities.IsGuid(this.publicKeyTextBox.Text))
                {
                    this.DisplayInputError("The account ID entered for automatic license renewal is invalid.");
                    return false;
                }
            }

            if (this.enableLicenseExpirationNotificationCheckBox.IsChecked.GetValueOrDefault(false))
            {
                // IsEmailServerConfigured checks the live host, port and From address even when
                // email notification itself is off. The chosen group must then be named and must
                // exist in the repository, because the combo box value need not match a stored
                // group.
                if (IsEmailServerConfigured)
                {
                    EmailAddressGroupRepository groupRepo = new EmailAddressGroupRepository();
                    string emailGroupName = this.licenseExpirationNotificationEmailAddressGroupComboBox.SelectedValue as string;

                    if (string.IsNullOrEmpty(emailGroupName))
                    {
                        this.DisplayInputError("No group of recipients has been selected to receive license expiration notification emails. Please specify a group on the Licensing->Notifications tab.");
                        return false;
                    }

                    if (groupRepo.GetGroup(emailGroupName) == null)
                    {
                        this.DisplayInputError("The group of recipients selected for receiving license expiration notifications does not exist. Please specify a group on the Licensing->Notifications tab.");
                        return false;
                    }
                }
                else
                { 
                    this.DisplayInputError("Email notification for license expiration has been selected, but some email settings are incorrect. Please check your email groups and server settings.");
                    return false;
                }
            }

            // The site IDs must parse as an int here because SaveGpsiTab and SaveEzGoTab use
            // int.Parse on them.
            if (this.enableGpsiServerCheckBox.IsChecked.GetValueOrDefault(false))
            {
                int siteID = 0;

                if (int.TryParse(this.gpsiServerSiteIDTextBox.Text, out siteID))
                {
                    // The password box starts empty; an empty box keeps the stored password (SaveGpsiTab).
                    if (string.IsNullOrEmpty(this.gpsiServerUsernameTextBox.Text) || (string.IsNullOrEmpty(this.gpsiServerPasswordTextBox.Password) && string.IsNullOrEmpty(BeltaBexConfiguration.Default.GpsiPassword)))
                    {
                        this.DisplayInputError("Both a user name and password must be specified to send GPSI alerts.");
                        return false;
                    }
                }
                else
                {
                    this.DisplayInputError("The GPSI site ID is invalid.");
                    return false;
                }
            }

            if (this.enableEzGoAlertsCheckBox.IsChecked.GetValueOrDefault(false))
            {
                int siteID = 0;

                if (!int.TryParse(this.ezGoServerSiteIDTextBox.Text, out siteID))
                {
                    this.DisplayInputError("The EzGo site ID is invalid.");
                    return false;
                }
            }

            if (this.enableFtpServerCheckBox.IsChecked.GetValueOrDefault(false))
            {
                string ftpServerAddress = this.ftpServerHostNameTextBox.Text;

                if (!ftpServerAddress.StartsWith("ftp://"))
                { 
                    ftpServerAddress = Uri.UriSchemeFtp + "://" + ftpServerAddress;
                }

                if (Uri.IsWellFormedUriString(ftpServerAddress, UriKind.Absolute))
                {
                    if (!NetworkHelper.IsPortValid(this.ftpServerPortTextBox.Text))
                    {
                        this.DisplayInputError(string.Format("The FTP server port must be a value between {0} and {1}.", NetworkHelper.MinPortNumber, NetworkHelper.MaxPortNumber));
                        return false;
                    }

                    this.ftpServerHostNameTextBox.Text = this.ftpServerHostNameTextBox.Text.Replace("ftp://", string.Empty);
                }
                else
                {
                    this.DisplayInputError("The FTP server address must be a valid IP address or domain name.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// UpdateSynchronizer.IsUpdateInProgress is a shared flag checked before the update window
        /// opens. The finally block clears it even if the window throws, so a failed update does
        /// not block later attempts.
        /// </summary>
        private void StartUpdate()
        {
            if (UpdateSynchronizer.IsUpdateInProgress)
            {
                MessageBox.Show("An update operation is already in progress. Please wait for it to finish before attempting to update.", "Update in Progress", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            try
            {
                UpdateSynchronizer.IsUpdateInProgress = true;

                Version currentVersion = Utils.GetVersion();

                UpdateWindow updateWindow = new UpdateWindow(this.updateClient, currentVersion);
                updateWindow.ShowDialog();
            }
            finally
            {
                UpdateSynchronizer.IsUpdateInProgress = false;
            }
        }

        /// <summary>
        /// Sends a one-off test message built from the live text boxes rather than the saved
        /// settings, so the server can be tried before OK. Nothing is sent unless the group dialog
        /// closes with OK.
        /// </summary>
        private void TestEmailSettings()
        {
            SelectEmailAddressGroupWindow window = new SelectEmailAddressGroupWindow();

            if (window.ShowModal())
            {
                StringBuilder sb = new StringBuilder();

                SmtpClient smtpClient = new SmtpClient();
                MailMessage message = new MailMessage();
                EmailAddressGroupRepository groupRepo = new EmailAddressGroupRepository();

                // Credentials are set only when both the user name and the password are filled;
                // otherwise the client sends without credentials.
                if (!string.IsNullOrEmpty(this.emailServerUsernameTextBox.Text) && !string.IsNullOrEmpty(this.emailServerPasswordTextBox.Password))
                {
                    smtpClient.Credentials = new NetworkCredential(this.emailServerUsernameTextBox.Text, this.emailServerPasswordTextBox.Password);
                }

                smtpClient.Host = this.emailServerHostNameTextBox.Text;
                // int.Parse cannot fail here when called from testEmailServerButton_Click, which
                // has already checked the port through IsEmailServerConfigured.
                smtpClient.Port = int.Parse(this.emailServerPortTextBox.Text);
                // Timeout is in milliseconds, so a server that does not answer fails the test
                // after 5 seconds.
                smtpClient.Timeout = 5000;
                smtpClient.EnableSsl = this.enableEmailServerSslCheckBox.IsChecked.GetValueOrDefault(false);

                // MailAddress throws a FormatException for text it cannot parse. The exception
                // reaches the caller, which shows it as a failed test.
                message.From = new System.Net.Mail.MailAddress(this.emailServerFromAddressTextBox.Text);
                message.Sender = new System.Net.Mail.MailAddress(this.emailServerFromAddressTextBox.Text);
                message.Subject = "BeltaBex Email Test Message";

                // With hideRecipientsCheckBox checked, every group member goes into Bcc so that no
                // recipient sees the others; otherwise all go into To. A group with no addresses
                // leaves the message without recipients, and SmtpClient.Send then throws, which
                // the caller reports.
                if (hideRecipientsCheckBox.IsChecked.GetValueOrDefault(false))
                {
                    foreach (EmailAddress emailAddress in window.SelectedEmailAddressGroup.EmailAddresses)
                    {
                        message.Bcc.Add(new System.Net.Mail.MailAddress(emailAddress.AddressString));
                    }
                }
                else
                {
                    foreach (EmailAddress emailAddress in window.SelectedEmailAddressGroup.EmailAddresses)
                    {
                        message.To.Add(new System.Net.Mail.MailAddress(emailAddress.AddressString));
                    }
                }

                sb.AppendLine("This message was automatically generated by the BeltaBex software as a test for the email notification system.");
                // DateTime.Now.ToString uses the current culture's format. The machine name shows
                // which installation sent the test.
                sb.AppendLine(string.Format("Date/Time: {0}", DateTime.Now.ToString()));
                sb.AppendLine(string.Format("Sent From: {0}", Environment.MachineName));

                message.Body = sb.ToString();

                try
                {
                    // Send blocks the UI thread until the server answers or the timeout passes, so
                    // a wait cursor is shown meanwhile. The finally block restores the cursor and
                    // disposes the message and client whether or not Send succeeds.
                    this.Cursor = Cursors.Wait;

                    smtpClient.Send(message);

                    MessageBox.Show("The send operation was a success!", "Email Sent!", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                finally
                {
                    this.Cursor = Cursors.Arrow;
                    message.Dispose();
                    smtpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Raises changes for the license-bound properties so the bindings re-read them after
        /// ChangeKey. RenewLicenseKey calls it after applying a new key.
        /// </summary>
        private void RefreshLicenseDependentControls()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("IsXmlToFtpAllowed"));
            OnPropertyChanged(new PropertyChangedEventArgs("IsAudioAlertsAllowed"));
        }

        /// <summary>
        /// The using block disposes the controller once Play returns. The message box appears only
        /// if Connect and Play did not throw; any failure propagates to testPortButton_Click.
        /// </summary>
        private void TestDAP()
        {
            string message = "A test sound indicating 'Green' system status should be playing. " +
                "If it is not, double check that the correct port was selected and that the audio equipment " +
                "is connected correctly.";

            using (DapController dap = new DapController(dapComPortComboBox.Text))
            {
                dap.Connect();
                dap.Play(1);
            }

            MessageBox.Show(message, "Audio Test Complete", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// The whole window is disabled, with a wait cursor, while the license service is queried.
        /// The finally block re-enables it on every path, including both early returns and any
        /// exception.
        /// </summary>
        private void RenewLicenseKey()
        {
            try
            {
                this.IsEnabled = false;
                this.Cursor = Cursors.Wait;

                LicenseService licenseService = new LicenseService(AppConfiguration.LicenseRenewalBaseUri);

                string latestLicenseKey = licenseService.GetLicenseKey(new Guid(this.publicKeyTextBox.Text));

                // A returned key equal to the one shown counts as no renewal. This is tested
                // before the empty-key case.
                if (latestLicenseKey == this.licenseKeyTextBox.Text)
                {
                    MessageBox.Show("There is no updated license key available.", "Key Not Updated", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                else if (string.IsNullOrEmpty(latestLicenseKey))
                {
                    MessageBox.Show("Unable to update license. No license matching the supplied public key exists.", "License Does Not Exist", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else
                {
                    // A new key is shown in the box and applied to the live license at once,
                    // before OK. SaveLicensingTab applies the box's value again when the settings
                    // are saved.
                    this.licenseKeyTextBox.Text = latestLicenseKey;
                    ProductLicenseMonitor.License.ChangeKey(latestLicenseKey);

                    RefreshLicenseDependentControls();

                    MessageBox.Show("A new license key was successfully applied!", "Key Updated", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
                this.IsEnabled = true;
            }
        }

        /// <summary>
        /// The result of ShowModal is not used, and nothing in this window changes after the dialog
        /// closes.
        /// </summary>
        private void ConfigureSoundTimeConstraints()
        {
            EditSoundTimeAllowanceWindow window = new EditSoundTimeAllowanceWindow();
            window.ShowModal();
        }

        /// <summary>
        /// The null check skips raising the event when no handler is attached. With the window as
        /// its own DataContext, the XAML bindings are the subscribers.
        /// </summary>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
