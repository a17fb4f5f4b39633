/*
 * Lists a sensor's email time allowances and lets the user add, edit and delete them. The list is
 * bound to TimeAllowances, which queries the repository on every read. After any change the window
 * raises PropertyChanged for that name, so the binding re-reads fresh data. Create and edit are
 * modal dialogs, and the list refreshes only when one returns DialogResult true.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;

namespace LanleDor.BeltaBex.Console.Windows.Sensors.EmailTimeAllowances
{
    public partial class IndexWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public IndexWindow(string sensorUniqueID)
        {
            InitializeComponent();
            SensorUniqueID = sensorUniqueID;
            DataContext = this;
        }

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteTimeAllowance();
        }

        private void editButton_Click(object sender, RoutedEventArgs e)
        {
            EditTimeAllowance();
        }

        private void newButton_Click(object sender, RoutedEventArgs e)
        {
            NewTimeAllowance();
        }

        private void DeleteTimeAllowance()
        {
            // With nothing selected there is nothing to delete, and the int cast below would fail
            // on null.
            if (allowancesListView.SelectedValue == null)
                return;

            if (MessageBox.Show("Are you sure you wish to delete this time restriction? This action cannot be undone.",
                    "Delete Time Allowance", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                int allowanceID = (int)allowancesListView.SelectedValue;
                // The list is refreshed only when Delete reports a positive count; otherwise it is
                // left as it was.
                if (new SensorEmailTimeAllowancesRepository().Delete(allowanceID) > 0)
                    OnPropertyChanged(new PropertyChangedEventArgs("TimeAllowances"));
            }
        }

        private void EditTimeAllowance()
        {
            if (allowancesListView.SelectedValue == null)
                return;

            // The selected value is passed as the record ID, together with this window's sensor
            // ID.
            var editWindow = new EditWindow((int)allowancesListView.SelectedValue, SensorUniqueID);
            if (editWindow.ShowDialog() == true)
                OnPropertyChanged(new PropertyChangedEventArgs("TimeAllowances"));
        }

        private void NewTimeAllowance()
        {
            var createWindow = new CreateWindow(SensorUniqueID);
            if (createWindow.ShowDialog() == true)
                OnPropertyChanged(new PropertyChangedEventArgs("TimeAllowances"));
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        public string SensorUniqueID { get; private set; }

        /// <summary>
        /// Nothing is cached: each get runs SelectByUniqueID again, which is what makes the
        /// PropertyChanged refresh show current data.
        /// </summary>
        public IEnumerable<SensorEmailTimeAllowance> TimeAllowances
        {
            get { return new SensorEmailTimeAllowancesRepository().SelectByUniqueID(SensorUniqueID); }
        }
    }
}
