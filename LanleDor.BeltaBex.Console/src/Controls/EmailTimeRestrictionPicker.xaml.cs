/*
 * Lets the user switch an email time restriction on or off and pick a day plus start and end
 * times. Each property reads or writes its control directly, so no separate state is kept. Making
 * the control its own data context lets bindings reach SelectableTimes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace LanleDor.BeltaBex.Console.Controls
{
    /// <summary>
    /// Interaction logic for EmailTimeRestrictionPicker.xaml
    /// </summary>
    public partial class EmailTimeRestrictionPicker : UserControl
    {
        public EmailTimeRestrictionPicker()
        {
            InitializeComponent();

            this.DataContext = this;
        }

        public bool IsRestrictionEnabled
        {
            get { return this.isEnabledCheckBox.IsChecked == true; }
            set { this.isEnabledCheckBox.IsChecked = value; }
        }

        /// <summary>
        /// The day is the combo box's selected index, so it is -1 when nothing is selected.
        /// </summary>
        public int DayOfWeek
        {
            get { return this.dayOfWeekComboBox.SelectedIndex; }
            set { this.dayOfWeekComboBox.SelectedIndex = value; }
        }

        public string StartTime
        {
            get { return this.startTimeComboBox.SelectedValue as string; }
            set { this.startTimeComboBox.SelectedValue = value; }
        }

        public string EndTime
        {
            get { return this.endTimeComboBox.SelectedValue as string; }
            set { this.endTimeComboBox.SelectedValue = value; }
        }

        public IEnumerable<string> SelectableTimes
        {
            // Builds a fresh list on each read: 2 halves × 12 hours × 4 quarter hours gives 96
            // entries, running "12:00 AM", "12:15 AM" up to "11:45 PM"; listing 12 first keeps
            // clock order.
            get
            {
                List<string> selectableTimes = new List<string>();
                string[] meridiem = new[] { "AM", "PM" };
                int[] hours = new[] { 12, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
                int[] minutes = new[] { 0, 15, 30, 45 };

                foreach (var m in meridiem)
                {
                    foreach (var h in hours)
                    {
                        foreach (var min in minutes)
                        {
                            string time = String.Format("{0}:{1:00} {2}", h, min, m);
                            selectableTimes.Add(time);
                        }
                    }
                }
                return selectableTimes;
            }
        }
    }
}
