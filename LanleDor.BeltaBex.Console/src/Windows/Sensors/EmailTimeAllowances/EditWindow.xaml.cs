/*
 * Dialog that edits one stored email time allowance of a sensor, opened by IndexWindow with the
 * selected record's ID. Window_Loaded reads that record into the picker. OK builds a new record
 * from the picker values, the kept ID and the sensor ID, passes it to Update and closes with
 * DialogResult true so the list refreshes.
 */
using System.Windows;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;

namespace LanleDor.BeltaBex.Console.Windows.Sensors.EmailTimeAllowances
{
    public partial class EditWindow : Window
    {
        private readonly int sensorEmailTimeRestrictionID;

        public EditWindow(int sensorEmailTimeRestrictionID, string sensorUniqueID)
        {
            InitializeComponent();
            this.sensorEmailTimeRestrictionID = sensorEmailTimeRestrictionID;
            SensorUniqueID = sensorUniqueID;
            DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadTimeRestriction();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            SaveTimeRestriction();
        }

        /// <summary>
        /// Each picker field is set from the stored record, so the user starts from the saved
        /// enabled flag, day and times.
        /// </summary>
        private void LoadTimeRestriction()
        {
            SensorEmailTimeAllowance allowance = new SensorEmailTimeAllowancesRepository().Select(sensorEmailTimeRestrictionID);

            timeRestrictionPicker.IsRestrictionEnabled = allowance.IsEnabled;
            timeRestrictionPicker.DayOfWeek = allowance.DayOfWeek;
            timeRestrictionPicker.StartTime = allowance.StartTime;
            timeRestrictionPicker.EndTime = allowance.EndTime;
        }

        private void SaveTimeRestriction()
        {
            var allowance = new SensorEmailTimeAllowance();
            var repository = new SensorEmailTimeAllowancesRepository();

            // The ID set here is the only link to the loaded record, and the sensor ID comes from
            // the constructor argument.
            allowance.SensorEmailTimeAllowanceID = sensorEmailTimeRestrictionID;
            allowance.IsEnabled = timeRestrictionPicker.IsRestrictionEnabled;
            allowance.SensorUniqueID = SensorUniqueID;
            allowance.DayOfWeek = timeRestrictionPicker.DayOfWeek;
            allowance.EndTime = timeRestrictionPicker.EndTime;
            allowance.StartTime = timeRestrictionPicker.StartTime;

            repository.Update(allowance);
            DialogResult = true;
        }

        public string SensorUniqueID { get; set; }
    }
}
