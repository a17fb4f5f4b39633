/*
 * Edits a list of forwarding addresses in a dialog. The given list is copied into an observable
 * collection that the list box binds to, new addresses come from a child dialog, and the selected
 * address can be removed; Addresses holds the edited list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
	public partial class ForwardAddressesWindow : Window
	{
		public ForwardAddressesWindow(List<string> addresses)
		{
			InitializeComponent();
			Addresses = new ObservableCollection<string>(addresses);
			DataContext = this;
		}

		public ObservableCollection<string> Addresses { get; private set; }

		private void addAddressButton_Click(object sender, RoutedEventArgs e)
		{
			AddAddress();
		}

		private void deleteAddressButton_Click(object sender, RoutedEventArgs e)
		{
			DeleteCurrentAddress();
		}

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		private void AddAddress()
		{
			var window = new NewForwardAddressWindow();
			// An address already present, by exact string match, is not added twice.
			if (window.ShowModal() && !Addresses.Contains(window.Address)) {
				Addresses.Add(window.Address);
			}
		}

		private void DeleteCurrentAddress()
		{
			if (addressesListBox.IsItemSelected()) {
				Addresses.Remove((string)addressesListBox.SelectedItem);
			}
		}
	}
}
