/*
 * Dialog that lists all stored email addresses and hands back whichever ones the user selected; OK
 * closes it with a true result without any check, so an empty selection is possible.
 */
using System.Collections.Generic;
using System.Linq;

using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;

namespace LanleDor.BeltaBex.Console.Windows
{
    public partial class SelectEmailAddressesWindow
    {
        public SelectEmailAddressesWindow()
        {
            InitializeComponent();
            
            DataContext = this;
        }

        public List<EmailAddress> EmailAddresses
        {
            get { return new EmailAddressRepository().GetAddresses(); }
        }

        public List<EmailAddress> SelectedEmailAddresses
        {
            // Cast expects every selected item to be an EmailAddress.
            get { return addressListView.SelectedItems.Cast<EmailAddress>().ToList(); }
        }

        void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
