/*
 * Shows what depends on one named email address group, in separate list views for sensors and
 * groups. Group is loaded lazily from the repository by name and exposed to the XAML through
 * DataContext. When a list view finishes data binding, its handler enables it and collapses its
 * progress grid.
 */
using System;
using System.Windows;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for EmailAddressGroupDependenciesWindow.xaml
    /// </summary>
    public partial class EmailAddressGroupDependenciesWindow : Window
    {
        public string GroupName { get; private set; }

        private EmailAddressGroup group = null;
        public EmailAddressGroup Group
        {
            get
            {
                // The repository is queried again on each access for as long as GetGroup keeps
                // returning null.
                if (group == null)
                {
                    EmailAddressGroupRepository emailAddressGroupRepository =
                        new EmailAddressGroupRepository();

                    group = emailAddressGroupRepository.GetGroup(GroupName);
                }

                return group;
            }
        }

        public EmailAddressGroupDependenciesWindow(string groupName)
        {
            InitializeComponent();

            // The handlers are registered before DataContext is assigned, so any binding that the
            // assignment sets off finds them already attached.
            DataBindingEvents.AddDataBoundHandler(sensorsListView, new RoutedEventHandler(sensorsListView_DataBound));
            DataBindingEvents.AddDataBoundHandler(groupsListView, new RoutedEventHandler(groupsListView_DataBound));

            GroupName = groupName;
            DataContext = this;
        }

        #region event handlers

        private void sensorsListView_DataBound(object sender, RoutedEventArgs e)
        {
            sensorsListView.IsEnabled = true;
            sensorsProgressGrid.Visibility = Visibility.Collapsed;
        }

        private void groupsListView_DataBound(object sender, RoutedEventArgs e)
        {
            groupsListView.IsEnabled = true;
            groupsProgressGrid.Visibility = Visibility.Collapsed;
        }

        #endregion
    }
}
