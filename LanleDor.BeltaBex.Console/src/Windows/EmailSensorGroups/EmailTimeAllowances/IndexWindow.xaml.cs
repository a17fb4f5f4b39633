/*
 * Lists the email time allowances of one sensor group and lets the user create, edit or delete
 * them. TimeAllowances runs a fresh repository query on every read. Each action that changes data
 * therefore raises PropertyChanged for it, which makes the bindings re-read and the list refresh.
 * Delete acts on the selected row's ID right after a confirmation. Create and edit open dialogs
 * and refresh only when those return true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows.EmailSensorGroups.EmailTimeAllowances
{
    /// <summary>
    /// Interaction logic for IndexWindow.xaml
    /// </summary>
    public partial class IndexWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public IndexWindow(string emailSensorGroupName)
        {
            InitializeComponent();
            // Set before DataContext because the property raises no change notification, so the
            // first binding pass must already see the group name.
            EmailSensorGroupName = emailSensorGroupName;
            DataContext = this;     // do data bindings back to us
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

        /// <summary>
        /// Does nothing without a selection; the row is deleted only if the user answers Yes, and
        /// the list refreshes only when the repository reports at least one affected row.
        /// </summary>
        private void DeleteTimeAllowance()
        {
            // return if nothing selected
            if (allowancesListView.SelectedValue == null)
                return;

            // confirm delete
            if (MessageBox.Show(
                "Are you sure you wish to delete this time restriction? This action cannot be undone.",
                "Delete Time Allowance",
                MessageBoxButton.YesNo,
                MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                int emailSensorGroupEmailTimeAllowanceID = (int)allowancesListView.SelectedValue;
                EmailSensorGroupEmailTimeAllowancesRepository repo = new EmailSensorGroupEmailTimeAllowancesRepository();
                int numRowsAffected = repo.Delete(emailSensorGroupEmailTimeAllowanceID);

                if (numRowsAffected > 0)
                {
                    // trigger a refresh of the list view
                    OnPropertyChanged(new PropertyChangedEventArgs("TimeAllowances"));
                }
            }
        }

        private void EditTimeAllowance()
        {
            // bail if nothing selected
            if (allowancesListView.SelectedValue == null)
                return;

            // show the UI
            EditWindow editWin = new EditWindow((int)allowancesListView.SelectedValue, this.EmailSensorGroupName);
            // ShowDialog blocks until the edit window closes; a false or null result skips the
            // refresh.
            bool? result = editWin.ShowDialog();

            if (result == true)
            {
                OnPropertyChanged(new PropertyChangedEventArgs("TimeAllowances"));
            }
        }

        private void NewTimeAllowance()
        {
            CreateWindow createWin = new CreateWindow(this.EmailSensorGroupName);
            bool? result = createWin.ShowDialog();

            if (result == true)
            {
                // trigger a refresh of the list view
                OnPropertyChanged(new PropertyChangedEventArgs("TimeAllowances"));
            }
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        // name of email sensor group used as parameter in query for email time allowances on load
        public string EmailSensorGroupName { get; private set; }

        /// <summary>
        /// Each read creates a repository and queries by EmailSensorGroupName with nothing cached,
        /// which is why raising PropertyChanged is enough to refresh.
        /// </summary>
        public IEnumerable<EmailSensorGroupEmailTimeAllowance> TimeAllowances
        {
            get
            {
                EmailSensorGroupEmailTimeAllowancesRepository repo = new EmailSensorGroupEmailTimeAllowancesRepository();
                return repo.SelectByGroupName(this.EmailSensorGroupName);
            }
        }
    }
}
