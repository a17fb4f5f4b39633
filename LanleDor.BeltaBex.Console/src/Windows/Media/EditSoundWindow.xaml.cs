/*
 * Collects the settings for one alert sound: whether it plays, which file, and whether it repeats
 * a set number of times or indefinitely. LoadAlertSoundParams can seed it by filling the controls,
 * titling the window and keeping the given AlertSound; otherwise a default AllClear sound is used.
 * On OK, IsInputValid checks the input. Only then are the controls written back into that same
 * AlertSoundParams object and the dialog result set to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using LanleDor.Core.Data;
using LanleDor.UI.Media;
using LanleDor.BeltaBex.Core.IO;

using s = System.IO;
using wf = System.Windows.Forms;

namespace LanleDor.BeltaBex.Console.Windows.Media
{
    /// <summary>
    /// Interaction logic for EditSoundWindow.xaml
    /// </summary>
    public partial class EditSoundWindow : Window
    {
        public EditSoundWindow()
        {
            InitializeComponent();
            this.AlertSoundParams = new AlertSound { Alert = LightningAlert.AllClear };      // set a default sound
        }

        private void browseButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseForSoundFile();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            string errorMsg;
            if (IsInputValid(out errorMsg))
            {
                // The object is changed in place, so a caller that passed its own AlertSound to
                // LoadAlertSoundParams sees the new values.
                this.AlertSoundParams.IsEnabled = this.enableSoundCheckBox.IsChecked == true;
                int repeatCount;
                // The count is copied only for the exact-times choice; with repeat indefinitely
                // selected, RepeatCount keeps its earlier value.
                if (this.repeatExactlyTimesRadioButton.IsChecked == true && Int32.TryParse(this.repeatCountComboBox.Text, out repeatCount))
                {
                    this.AlertSoundParams.RepeatCount = repeatCount;
                }
                this.AlertSoundParams.RepeatIndefinitely = this.repeatInfinitelyRadioButton.IsChecked == true;
                // An empty path clears the sound; other text becomes an absolute URI of the full
                // path, so a relative entry resolves against the current directory.
                this.AlertSoundParams.SoundFileUri = string.IsNullOrEmpty(this.filePathTextBox.Text)
                    ? null
                    : new Uri(s.Path.GetFullPath(this.filePathTextBox.Text), UriKind.Absolute);
                // Setting DialogResult closes a window shown with ShowDialog and returns true to
                // the caller.
                this.DialogResult = true;
            }
            else
            {
                MessageBox.Show(errorMsg, "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void BrowseForSoundFile()
        {
            using (wf.OpenFileDialog openFile = new wf.OpenFileDialog())
            {
                openFile.DefaultExt = "wav";
                openFile.Filter = "Sound Files|*.wav;*.mp3";
                openFile.Title = "Select a sound to play for the alert.";

                if (openFile.ShowDialog() == wf.DialogResult.OK)
                {
                    this.filePathTextBox.Text = openFile.FileName;
                }
            }   // end using - dispose dialog
        }

        /// <summary>
        /// All checks apply only when the sound is enabled, so a disabled sound passes whatever the
        /// path or count. When enabled, the file must exist and an exact count must parse and lie
        /// in 1..10, so "0", "11" and "two" are rejected.
        /// </summary>
        private bool IsInputValid(out string msg)
        {
            if (enableSoundCheckBox.IsChecked == true)
            {
                // check sound file
                if (s.File.Exists(this.filePathTextBox.Text))
                {
                    // if repeat count, check integer
                    if (this.repeatExactlyTimesRadioButton.IsChecked == true)
                    {
                        int count;
                        if (Int32.TryParse(this.repeatCountComboBox.Text, out count))
                        {
                            if (count <= 0 || count > 10)
                            {
                                msg = "The number of times to repeat the sound must be a valid from 1 to 10.";
                                return false;
                            }
                        }
                        else
                        {
                            msg = "The number of times to repeat the sound is invalid.";
                            return false;
                        }
                    }
                }
                else
                {
                    msg = "The specified sound file does not exist.";
                    return false;
                }
            }

            msg = string.Empty;
            return true;
        }

        public void LoadAlertSoundParams(AlertSound value)
        {
            // decorate the window title to indicate which alert this is for
            var labels = new Dictionary<LightningAlert, string>
            {
                { LightningAlert.AllClear, "Configure a sound to play on 'All Clear'." },
                { LightningAlert.Warning, "Configure a sound to play on 'Warning'." },
                { LightningAlert.RedAlert, "Configure a sound to play on 'Red Alert'." }
            };

            this.enableSoundCheckBox.IsChecked = value.IsEnabled;
            // LocalPath turns the file URI back into a plain path for the text box.
            this.filePathTextBox.Text = value.SoundFileUri == null ? string.Empty : value.SoundFileUri.LocalPath;
            this.repeatInfinitelyRadioButton.IsChecked = value.RepeatIndefinitely;
            this.repeatExactlyTimesRadioButton.IsChecked = !value.RepeatIndefinitely;
            this.repeatCountComboBox.Text = value.RepeatCount.ToString();
            // An Alert value missing from labels makes the indexer throw before AlertSoundParams
            // is replaced.
            this.Title = labels[value.Alert];
            this.AlertSoundParams = value;
        }

        // get the options collected from the user
        public AlertSound AlertSoundParams { get; private set; }
    }
}
