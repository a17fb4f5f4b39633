/*
 * Dialog that edits one stored email time allowance of an email sensor group. The constructor
 * keeps the record ID and group name, and Window_Loaded fills the picker from the stored record.
 * OK then builds a record from the picker plus the kept ID and name, updates it and closes with
 * DialogResult true.
 */
using System.Windows;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;

namespace LanleDor.BeltaBex.Console.Windows.EmailSensorGroups.EmailTimeAllowances
{
    public partial class EditWindow : Window
    {
        private readonly int emailSensorGroupEmailTimeRestrictionID;

        public EditWindow(int emailSensorGroupEmailTimeRestrictionID, string emailSensorGroupName)
        {
            InitializeComponent();
            this.emailSensorGroupEmailTimeRestrictionID = emailSensorGroupEmailTimeRestrictionID;
            EmailSensorGroupName = emailSensorGroupName;
            DataContext = this;
        }

        /// <summary>
        /// The picker is filled once, after the window has loaded, and whatever the user then
        /// changes in it is what OK saves.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadTimeRestriction();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            SaveTimeRestriction();
        }

        private void LoadTimeRestriction()
        {
            EmailSensorGroupEmailTimeAllowance allowance =
                new EmailSensorGroupEmailTimeAllowancesRepository().Select(emailSensorGroupEmailTimeRestrictionID);

            timeRestrictionPicker.IsRestrictionEnabled = allowance.IsEnabled;
            timeRestrictionPicker.DayOfWeek = allowance.DayOfWeek;
            timeRestrictionPicker.StartTime = allowance.StartTime;
            timeRestrictionPicker.EndTime = allowance.EndTime;
        }

        private void SaveTimeRestriction()
        {
            // A new object is built rather than reusing the loaded one. The ID assigned below is
            // what makes Update target the existing record, and the group name comes from the
            // constructor, not from the stored record.
            var allowance = new EmailSensorGroupEmailTimeAllowance();
            var repository = new EmailSensorGroupEmailTimeAllowancesRepository();

            allowance.EmailSensorGroupEmailTimeAllowanceID = emailSensorGroupEmailTimeRestrictionID;
            allowance.IsEnabled = timeRestrictionPicker.IsRestrictionEnabled;
            allowance.EmailSensorGroupName = EmailSensorGroupName;
            allowance.DayOfWeek = timeRestrictionPicker.DayOfWeek;
            allowance.EndTime = timeRestrictionPicker.EndTime;
            allowance.StartTime = timeRestrictionPicker.StartTime;

            repository.Update(allowance);
            DialogResult = true;
        }

        public string EmailSensorGroupName { get; set; }
    }
}
