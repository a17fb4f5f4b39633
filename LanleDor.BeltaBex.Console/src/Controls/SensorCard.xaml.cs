/*
 * A card control that shows one sensor's latest readout: a time label, a background colour for the
 * lightning alert or test state, an emergency indicator, and a contact-support button when the
 * self-test is failing. Callers push data through UpdateReadout, which stores the readout and then
 * runs the refresh steps. EnsureDataOld is called separately and can override the background once
 * the stored readout has expired. Context-menu clicks and a timer-based double click are re-raised
 * as the card's own events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LanleDor.Core.Data;
using LanleDor.Core.Hardware;
using LanleDor.UI;
using LanleDor.BeltaBex.Console.Configuration;
using System.ComponentModel;
using System.Windows.Input;
using System.Timers;
using System.Diagnostics;

namespace LanleDor.BeltaBex.Console.Controls
{
    public partial class SensorCard : UserControl
    {
        /// <summary>
        /// Registered as a dependency property so the XAML, whose DataContext is this control, can
        /// bind to it; it defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsSimulationInProgressProperty =
            DependencyProperty.Register("IsSimulationInProgress", typeof(bool), typeof(SensorCard),
                new FrameworkPropertyMetadata(false));
        
        /// <summary>
        /// Double-click detection: a first left-button release sets this flag and starts the 250 ms
        /// timer, and a second release before the timer elapses counts as a double click.
        /// </summary>
        private bool isDoubleClickTriggered = false;
        private Timer doubleClickTimer = new Timer(250);

        #region Constructor

        public SensorCard()
        {
            // Must run first, since every refresh method writes to named XAML elements that it
            // creates.
            InitializeComponent();

            // Bind simulation in progress image to property
            this.DataContext = this;
            
            // Default value
            LastKnownLightningAlertLevel = LightningAlert.Unknown;
            
            // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, so
            // this handler only resets the flag and must not touch controls.
            doubleClickTimer.Elapsed += new ElapsedEventHandler(doubleClickTimer_Elapsed);
        }

        /// <summary>
        /// Closes the double-click window: after 250 ms with no second release, the next release is
        /// treated as a new first click.
        /// </summary>
        private void doubleClickTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            isDoubleClickTriggered = false;
            doubleClickTimer.Stop();
        }

        #endregion

        #region Event Handlers
        
        private void contactSupportImageButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(AppConfiguration.TestFailCodesDocumentURL);
        }

        private void contextMenu_AddMenuItemClick(object sender, RoutedEventArgs e)
        {
            OnAddClicked(e);
        }
        
        private void contextMenu_EditMenuItemClick(object sender, RoutedEventArgs e)
        {
            OnEditClicked(e);
        }

        private void contextMenu_DeleteMenuItemClick(object sender, RoutedEventArgs e)
        {
            OnDeleteClicked(e);
        }

        private void contextMenu_TestMenuItemClick(object sender, RoutedEventArgs e)
        {
            OnTestClicked(e);
        }

        private void contextMenu_ViewDetailsMenuItemClick(object sender, RoutedEventArgs e)
        {
            OnViewDetailsClicked(e);
        }

        /// <summary>
        /// Trace: a release at 0 ms sets the flag; a release at 150 ms finds it set, clears it and
        /// raises ViewDetailsClicked. If the second release comes at 300 ms, the timer has already
        /// cleared the flag, so it starts a new pair. A lone single click raises nothing.
        /// </summary>
        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Double-click!
            if (isDoubleClickTriggered == true)
            {
                isDoubleClickTriggered = false;
                doubleClickTimer.Stop();

                OnViewDetailsClicked(e);
                return;
            }

            // Single click
            isDoubleClickTriggered = true;
            doubleClickTimer.Start();
        }

        #endregion

        #region Non-event methods

        /// <summary>
        /// A null readout hides the time, paints the waiting colour and collapses the emergency
        /// indicator; the contact-support button keeps its previous visibility. Example: with alert
        /// Caution, the background becomes Caution and RefreshTestState is skipped.
        /// </summary>
        public void UpdateReadout(SensorReadout readout)
        {
            Readout = readout;

            RefreshTimeStamp();
            // A real alert colour takes precedence over the test state; the test state, including
            // a failed self-test, is only shown when the alert is Unknown. No readout: the waiting colour.
            if (readout == null || readout.WeatherReadout.LightningAlert != LightningAlert.Unknown) RefreshLightningAlertState();
            else RefreshTestState();
            RefreshEmergencyAlertState();
        }

        private void RefreshTimeStamp()
        {
            if (Readout == null)
            {
                timeLabel.Visibility = Visibility.Hidden;
                return;
            }

            timeLabel.Visibility = Visibility.Visible;
            // Shows only the time of day, formatted with the current culture.
            timeLabel.Content = Readout.ServerTime.ToLongTimeString();
        }

        private void RefreshEmergencyAlertState()
        {
            if (Readout == null)
            {
                emergencyIndicatorImage.Visibility = Visibility.Collapsed;
                return;
            }

            // Every state other than None shows the indicator.
            emergencyIndicatorImage.Visibility = Readout.UnitReadout.EmergencyState == EmergencyState.None
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        /// <summary>
        /// Also records LastKnownLightningAlertLevel, so callers can read the last real alert even
        /// after later readouts report Unknown.
        /// </summary>
        private void RefreshLightningAlertState()
        {
            if (Readout == null)
            {
                border.Background = LanleDorBrushes.Solid.Waiting;
                return;
            }

            // Only set known lightning alerts to last known
            if (Readout.WeatherReadout.LightningAlert != LightningAlert.Unknown)
                LastKnownLightningAlertLevel = Readout.WeatherReadout.LightningAlert;

            // Unknown has no case here, so the existing background is kept.
            switch (Readout.WeatherReadout.LightningAlert)
            {
                case LightningAlert.AllClear:
                    border.Background = LanleDorBrushes.Solid.AllClear;
                    break;

                case LightningAlert.Caution:
                    border.Background = LanleDorBrushes.Solid.Caution;
                    break;

                case LightningAlert.Warning:
                    border.Background = LanleDorBrushes.Solid.Warning;
                    break;

                case LightningAlert.RedAlert:
                    border.Background = LanleDorBrushes.Solid.RedAlert;
                    break;
            }
        }

        /// <summary>
        /// Failure mode is checked before Status and wins over it. Passed and Cleared hide the
        /// button but leave the background as it was; InProgress paints the testing colour. Any
        /// other status changes nothing.
        /// </summary>
        private void RefreshTestState()
        {
            if (Readout == null)
            {
                contactSupportImageButton.Visibility = Visibility.Collapsed;
                return;
            }

            if (Readout.UnitReadout.TestResult.IsInFailureMode)
            {
                contactSupportImageButton.Visibility = Visibility.Visible;
                border.Background = LanleDorBrushes.Solid.TestFailed;
                return;
            }

            switch (Readout.UnitReadout.TestResult.Status)
            {
                case TestStatus.Passed:
                case TestStatus.Cleared:
                    contactSupportImageButton.Visibility = Visibility.Collapsed;
                    break;

                case TestStatus.InProgress:
                    contactSupportImageButton.Visibility = Visibility.Collapsed;
                    border.Background = LanleDorBrushes.Solid.Testing;
                    break;
            }
        }

        /// <summary>
        /// Returns true only when it painted the DataOld colour. A test in progress keeps its
        /// testing colour even when expired. Nothing here undoes DataOld; only a later background
        /// assignment in a refresh method replaces it.
        /// </summary>
        public bool EnsureDataOld()
        {
            if (Readout != null && Readout.IsExpired && Readout.UnitReadout.TestResult.Status != TestStatus.InProgress)
            {
                border.Background = LanleDorBrushes.Solid.DataOld;
                return true;
            }
            return false;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Set only by UpdateReadout; may be null until the first non-null readout arrives.
        /// </summary>
        public SensorReadout Readout { get; private set; }

        /// <summary>
        /// Never Unknown: it starts at Unknown in the constructor, but only known alerts overwrite it
        /// afterwards.
        /// </summary>
        public LightningAlert LastKnownLightningAlertLevel { get; private set; }

        /// <summary>
        /// Backed directly by the label's content; the getter returns null if that content is not a
        /// string.
        /// </summary>
        public string UniqueID
        {
            get { return uniqueIDLabel.Content as string; }
            set { uniqueIDLabel.Content = value; }
        }

        public string DisplayName
        {
            get { return displayNameLabel.Content as string; }
            set { displayNameLabel.Content = value; }
        }

        /// <summary>
        /// Plain storage with no use inside this control.
        /// </summary>
        public int OrderAdded { get; set; }

        /// <summary>
        /// True maps to full opacity and false to 0.5. The getter is true only for exactly 1.0, so
        /// any other opacity set elsewhere reads as inactive.
        /// </summary>
        public bool IsActive
        {
            get { return Opacity == 1.0 ? true : false; }
            set { Opacity = value ? 1.0 : .5; }
        }

        public bool IsSimulationInProgress
        {
            get { return (bool)GetValue(IsSimulationInProgressProperty); }
            set { SetValue(IsSimulationInProgressProperty, value); }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised with the card as sender and the original routed arguments. ViewDetailsClicked
        /// comes from both the context menu and a double click, which carries MouseButtonEventArgs.
        /// </summary>
        public event RoutedEventHandler AddClicked;
        public event RoutedEventHandler DeleteClicked;
        public event RoutedEventHandler EditClicked;
        public event RoutedEventHandler ViewDetailsClicked;
        public event RoutedEventHandler TestClicked;

        /// <summary>
        /// The null check makes a click with no subscribers do nothing.
        /// </summary>
        private void OnAddClicked(RoutedEventArgs e)
        {
            if (AddClicked != null) AddClicked(this, e);
        }

        private void OnEditClicked(RoutedEventArgs e)
        {
            if (EditClicked != null) EditClicked(this, e);
        }

        private void OnDeleteClicked(RoutedEventArgs e)
        {
            if (DeleteClicked != null) DeleteClicked(this, e);
        }

        private void OnViewDetailsClicked(RoutedEventArgs e)
        {
            if (ViewDetailsClicked != null) ViewDetailsClicked(this, e);
        }

        private void OnTestClicked(RoutedEventArgs e)
        {
            if (TestClicked != null) TestClicked(this, e);
        }

        #endregion
    }
}
