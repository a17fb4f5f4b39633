/*
 * Dialog that creates a new email time allowance for the email sensor group named in the
 * constructor. On OK it copies the picker's enabled flag, day and times into a new record, inserts
 * it through the repository and sets DialogResult to true, so the caller knows something was
 * added.
 */
using System.Windows;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;

namespace LanleDor.BeltaBex.Console.Windows.EmailSensorGroups.EmailTimeAllowances
{
    public partial class CreateWindow : Window
    {
        public CreateWindow(string emailSensorGroupName)
        {
            InitializeComponent();
            EmailSensorGroupName = emailSensorGroupName;
            // Binding to the window itself lets the XAML read EmailSensorGroupName.
            DataContext = this;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            CreateTimeRestriction();
        }

        private void CreateTimeRestriction()
        {
            var allowance = new EmailSensorGroupEmailTimeAllowance();
            var repository = new EmailSensorGroupEmailTimeAllowancesRepository();

            allowance.IsEnabled = timeRestrictionPicker.IsRestrictionEnabled;
            allowance.EmailSensorGroupName = EmailSensorGroupName;
            allowance.DayOfWeek = timeRestrictionPicker.DayOfWeek;
            allowance.EndTime = timeRestrictionPicker.EndTime;
            allowance.StartTime = timeRestrictionPicker.StartTime;

            repository.Insert(allowance);
            DialogResult = true;
        }

        public string EmailSensorGroupName { get; private set; }
    }
}
