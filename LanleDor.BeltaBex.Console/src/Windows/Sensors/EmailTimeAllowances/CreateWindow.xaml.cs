/*
 * Dialog that creates an email time allowance for the sensor whose unique ID is passed in. OK
 * copies the picker's enabled flag, day, start and end times into a new record and inserts it. It
 * then sets DialogResult to true, which closes the dialog and makes IndexWindow re-query its list.
 */
using System.Windows;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;

namespace LanleDor.BeltaBex.Console.Windows.Sensors.EmailTimeAllowances
{
    public partial class CreateWindow : Window
    {
        public CreateWindow(string sensorUniqueID)
        {
            InitializeComponent();
            SensorUniqueID = sensorUniqueID;
            // Binding to the window itself exposes SensorUniqueID to the XAML.
            DataContext = this;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            CreateTimeRestriction();
        }

        private void CreateTimeRestriction()
        {
            var allowance = new SensorEmailTimeAllowance();
            var repository = new SensorEmailTimeAllowancesRepository();

            allowance.IsEnabled = timeRestrictionPicker.IsRestrictionEnabled;
            allowance.SensorUniqueID = SensorUniqueID;
            allowance.DayOfWeek = timeRestrictionPicker.DayOfWeek;
            allowance.EndTime = timeRestrictionPicker.EndTime;
            allowance.StartTime = timeRestrictionPicker.StartTime;

            repository.Insert(allowance);
            DialogResult = true;
        }

        public string SensorUniqueID { get; private set; }
    }
}
