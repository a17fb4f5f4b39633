/*
 * Edits the sound time allowance held in BeltaBexConfiguration.Default. Load copies it into the
 * controls when the window opens. On OK, Save builds a new allowance from the controls and assigns
 * it back. Hours map straight to combo box indexes, so item i stands for hour i, and each weekday
 * has its own check box.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using LanleDor.BeltaBex.Core.IO;

namespace LanleDor.BeltaBex.Console.Windows.Media
{
    /// <summary>
    /// Interaction logic for EditSoundTimeAllowanceWindow.xaml
    /// </summary>
    public partial class EditSoundTimeAllowanceWindow : Window
    {
        public EditSoundTimeAllowanceWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Load();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Save runs before Close, so the configuration already holds the new allowance once
            // the window is gone.
            this.Save();
            this.Close();
        }

        private void Load()
        {
            var allowance = BeltaBexConfiguration.Default.SoundTimeAllowance;

            this.startHourComboBox.SelectedIndex = allowance.StartHour;
            this.endHourComboBox.SelectedIndex = allowance.EndHour;

            this.sundayCheckBox.IsChecked = allowance.Days.Contains(DayOfWeek.Sunday);
            this.mondayCheckBox.IsChecked = allowance.Days.Contains(DayOfWeek.Monday);
            this.tuesdayCheckBox.IsChecked = allowance.Days.Contains(DayOfWeek.Tuesday);
            this.wednesdayCheckBox.IsChecked = allowance.Days.Contains(DayOfWeek.Wednesday);
            this.thursdayCheckBox.IsChecked = allowance.Days.Contains(DayOfWeek.Thursday);
            this.fridayCheckBox.IsChecked = allowance.Days.Contains(DayOfWeek.Friday);
            this.saturdayCheckBox.IsChecked = allowance.Days.Contains(DayOfWeek.Saturday);
        }

        private void Save()
        {
            // Starting from a new allowance rather than editing the loaded one means unchecked
            // days simply drop out; with no boxes checked, Days ends up empty.
            var allowance = new Core.Media.SoundTimeAllowance();

            allowance.StartHour = this.startHourComboBox.SelectedIndex;
            allowance.EndHour = this.endHourComboBox.SelectedIndex;

            if (this.sundayCheckBox.IsChecked == true) allowance.Days.Add(DayOfWeek.Sunday);
            if (this.mondayCheckBox.IsChecked == true) allowance.Days.Add(DayOfWeek.Monday);
            if (this.tuesdayCheckBox.IsChecked == true) allowance.Days.Add(DayOfWeek.Tuesday);
            if (this.wednesdayCheckBox.IsChecked == true) allowance.Days.Add(DayOfWeek.Wednesday);
            if (this.thursdayCheckBox.IsChecked == true) allowance.Days.Add(DayOfWeek.Thursday);
            if (this.fridayCheckBox.IsChecked == true) allowance.Days.Add(DayOfWeek.Friday);
            if (this.saturdayCheckBox.IsChecked == true) allowance.Days.Add(DayOfWeek.Saturday);

            BeltaBexConfiguration.Default.SoundTimeAllowance = allowance;
        }
    }
}
