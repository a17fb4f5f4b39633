/*
 * A modal dialog for picking sensors from the repository passed to the constructor. OK returns
 * true only when at least one sensor is selected, and the caller reads the choice through
 * SelectedSensors.
 */
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for SelectSensorsWindow.xaml
    /// </summary>
    public partial class SelectSensorsWindow : Window
    {
        /// <summary>
        /// Supplied by the caller, so the list shown comes from whatever repository the opener
        /// chose.
        /// </summary>
        private readonly SensorRepository repository;

        public SelectSensorsWindow(SensorRepository repository)
        {
            InitializeComponent();

            this.repository = repository;
            this.DataContext = this;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsValid())
            {
                this.DialogResult = true;
            }
        }

        private bool IsValid()
        {
            if (sensorsListView.SelectedItems.Count == 0)
            {
                this.DisplayInputError("At least 1 sensor must be selected.");
                return false;
            }

            return true;
        }

        public List<Sensor> Sensors
        {
            get
            {
                // Not cached; each read asks the repository again.
                return this.repository.GetSensors();
            }
        }

        public List<Sensor> SelectedSensors
        {
            get
            {
                // Builds a new list from the current selection on every read; Cast throws if a
                // selected item is not a Sensor.
                return sensorsListView.SelectedItems.Cast<Sensor>().ToList();
            }
        }
    }
}
