/*
 * Shows one sensor's readings through a display panel, passing UpdateReadout and EnsureDataOld on
 * to it, and keeps the title in step with the sensor's ID and display name.
 */
using System;
using System.Windows;
using LanleDor.UI;
using LanleDor.Core.Data;

namespace LanleDor.BeltaBex.Console.Windows
{
	public partial class SensorDetailsWindow : Window
	{
		private string uniqueID;
		private string displayName;
		public SensorDetailsWindow()
		{
			InitializeComponent();
		}

		public void UpdateReadout(SensorReadout readout)
		{
			sensorReadingDisplayPanel.UpdateReadout(readout);
		}

		private void RefreshIdentificationInformation()
		{
			// A null or empty part shows as "-". With DisplayName "Boiler" and no UniqueID set
			// yet, the title is "Details for Boiler / -".
			this.Title = string.Format("Details for {0} / {1}", string.IsNullOrEmpty(DisplayName) ? "-" : DisplayName, string.IsNullOrEmpty(UniqueID) ? "-" : UniqueID);
		}

		public void EnsureDataOld()
		{
			sensorReadingDisplayPanel.EnsureDataOld();
		}

		public string UniqueID
		{
			get { return uniqueID; }
			set { uniqueID = value; RefreshIdentificationInformation(); }
		}

		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value; RefreshIdentificationInformation(); }
		}

	}
}
