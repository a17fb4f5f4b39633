/*
 * Lets the user choose the sensor sort property and direction. The combo boxes are filled from
 * BeltaBexConfiguration on load, and OK writes both values back and saves the configuration before
 * closing. SortDescription builds the sort from the current combo values.
 */
using System;
using System.Windows;
using System.ComponentModel;
using LanleDor.UI;
using LanleDor.BeltaBex.Core.IO;

namespace LanleDor.BeltaBex.Console.Windows
{
	public partial class SortWindow : Window
	{
		public SortWindow()
		{
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			LoadCurrentSort();
		}

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			SaveSort();
			DialogResult = true;
		}

		private void LoadCurrentSort()
		{
			propertyComboBox.SelectedValue = BeltaBexConfiguration.Default.SensorSortProperty;
			directionComboBox.SelectedValue = BeltaBexConfiguration.Default.SensorSortDirection;
		}

		private void SaveSort()
		{
			BeltaBexConfiguration.Default.SensorSortProperty = (string) propertyComboBox.SelectedValue;
			BeltaBexConfiguration.Default.SensorSortDirection = (string)directionComboBox.SelectedValue;
			BeltaBexConfiguration.Default.Save();
		}

		public SortDescription SortDescription
		{
			get
			{
				// The direction value must parse as a ListSortDirection, for example "Ascending"
				// or "Descending"; text that does not parse throws ArgumentException.
				return new SortDescription() { 
					PropertyName = (string)propertyComboBox.SelectedValue,
					Direction = (ListSortDirection)Enum.Parse(typeof(ListSortDirection), (string)directionComboBox.SelectedValue) };
			}
		}
	}
}
