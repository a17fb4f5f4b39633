/*
 * Asks for a sensor search value, whether to match by unique ID or display name, and whether to
 * open details when the sensor is found. The choices are copied into fields only when Search is
 * pressed with non-empty text. If the dialog is cancelled, the public properties keep their
 * defaults: empty text and UniqueID.
 */
using System;
using System.Windows;
using LanleDor.BeltaBex.Console.Controls;

namespace LanleDor.BeltaBex.Console.Windows
{
	public partial class SearchForSensorWindow : Window
	{
		private bool openDetailsViewOnFind;
		private string searchValue = string.Empty;
		private SensorSearchOption searchOption = SensorSearchOption.UniqueID;

		public SearchForSensorWindow()
		{
			InitializeComponent();
		}

		private void searchButton_Click(object sender, RoutedEventArgs e)
		{
			if (! string.IsNullOrEmpty(searchValueTextBox.Text)) {
				SaveCurrentOptions();
				DialogResult = true;
			} else {
				MessageBox.Show("No search criteria was entered.", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}

		private void SaveCurrentOptions()
		{
			searchValue = searchValueTextBox.Text;
			// An index other than 0 or 1 leaves the previous option in place.
			switch (searchByComboBox.SelectedIndex)
			{
				case 0:
					searchOption = SensorSearchOption.UniqueID;
					break;
				case 1:
					searchOption = SensorSearchOption.DisplayName;
					break;
			}
			openDetailsViewOnFind = openDetailsViewCheckBox.IsChecked.GetValueOrDefault(false);
		}

		public string SearchValue
		{
			get { return searchValue; }
		}

		public SensorSearchOption SearchOption
		{
			get { return searchOption; }
		}

		public bool OpenDetailsViewOnFind
		{
			get { return openDetailsViewOnFind; }
		}
	}
}
