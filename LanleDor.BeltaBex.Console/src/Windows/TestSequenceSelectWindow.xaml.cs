/*
 * A WPF dialog lets the user pick a named test sequence for the sensor ID passed in, and hands the
 * chosen name back to its caller. On load it shows the ID, reads the sequence folder path from app
 * settings, fills the combo box with the sequences found there and selects the first one. Each
 * selection change refreshes the description and length boxes. Run checks that a sequence is
 * selected, stores its name in SelectedTestSequenceName and sets DialogResult. Errors raised while
 * loading or running go to ErrorReporting instead of propagating.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LanleDor.Diagnostics;
using LanleDor.Diagnostics.Testing;
using System.Configuration;

namespace LanleDor.BeltaBex.Console.Windows
{
    public partial class TestSequenceSelectWindow : Window
    {
        #region Constructors
        
        public TestSequenceSelectWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The ID is only displayed in the sensor box on load; the parameterless constructor leaves
        /// it null.
        /// </summary>
        public TestSequenceSelectWindow(string uniqueID)
        {
            InitializeComponent();
            this.uniqueID = uniqueID;
        }
        #endregion

        #region Members

        private string uniqueID;
        /// <summary>
        /// Starts empty and is replaced by the collection that LoadAvailableTestSequences reads
        /// from disk.
        /// </summary>
        private DataStringTestSequenceCollection availableSequences = new DataStringTestSequenceCollection();

        #endregion

        #region Methods (Events)

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            sensorTextBox.Text = uniqueID;

            try
            {                
                LoadAvailableTestSequences();
            }
            catch (Exception ex)
            {                
                // If loading fails before the list is filled, the window stays open with an empty
                // combo box, so Run then shows the "must be selected" message.
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }            
        }

        private void sequenceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshDescriptionForSelectedSequence();
        }

        private void runButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string failString;

                if (IsInputValid(out failString))
                {
                    RunTest();
                }
                else
                {
                    MessageBox.Show(failString, "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {                
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        #endregion

        #region Methods (Functions - Public)

        public string SelectedTestSequenceName { get; private set; }

        #endregion

        #region Methods (Functions - Private)

        private bool IsInputValid(out string msg)
        {
            msg = string.Empty;

            if (sequenceComboBox.SelectedIndex < 0)
            {
                msg = "A test sequence must be selected.";
                return false;
            }

            return true;
        }

        private void RunTest()
        {
            // The combo box text is the selected item's string, which is the sequence name added
            // in RefreshSequencesComboBox.
            SelectedTestSequenceName = sequenceComboBox.Text;

            // For a window shown with ShowDialog, this closes it and makes that call return true,
            // after which the caller reads SelectedTestSequenceName.
            DialogResult = true;
        }

        private void LoadAvailableTestSequences()
        {   
            string testseqPath = ConfigurationManager.AppSettings["TestSequencesPath"];

            // A missing or empty setting becomes a ConfigurationErrorsException, which
            // Window_Loaded reports.
            if (String.IsNullOrEmpty(testseqPath))
            {
                throw new ConfigurationErrorsException(string.Format("A setting with key '{0}' could not be found in the configuration.", "TestSequencesPath"));
            }

            availableSequences = DataStringTestSequence.GetAvailableTestSequences(testseqPath);

            RefreshSequencesComboBox();            

            RefreshDescriptionForSelectedSequence();
        }

        private void RefreshSequencesComboBox()
        {
            // Clearing first keeps repeated loads from listing the same names twice.
            sequenceComboBox.Items.Clear();

            lock (availableSequences)
            {
                foreach (DataStringTestSequence seq in availableSequences)
                {
                    sequenceComboBox.Items.Add(seq.SequenceName);
                }
            }

            if (sequenceComboBox.Items.Count > 0)
            {
                // Setting the index raises SelectionChanged, which refreshes the description once;
                // LoadAvailableTestSequences then refreshes it again explicitly.
                sequenceComboBox.SelectedIndex = 0;
            }            
        }
        
        private void RefreshDescriptionForSelectedSequence()
        {
            // Both boxes are blanked first, so they stay empty when nothing is selected or the
            // name lookup returns null.
            descriptionTextBox.Text = string.Empty;
            lengthTextBox.Text = String.Empty;

            if (sequenceComboBox.SelectedIndex > -1)
            {                                
                DataStringTestSequence sequence = availableSequences.FindByName((string)sequenceComboBox.SelectedItem);

                if (sequence != null)
                {
                    descriptionTextBox.Text = sequence.Description;
                    lengthTextBox.Text = sequence.BaseCount.ToString();
                }
            }
        }
        #endregion
    }
}
