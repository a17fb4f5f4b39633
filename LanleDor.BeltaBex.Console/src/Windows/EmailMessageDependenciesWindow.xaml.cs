/*
 * Shows what depends on one named email message, in separate list views for sensors and groups.
 * Message is fetched lazily from the repository by MessageName on first read and exposed to the
 * XAML through DataContext. When a list view reports that it is data-bound, its handler enables it
 * and hides its progress grid.
 */
using System;
using System.Windows;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for EmailMessageDependenciesWindow.xaml
    /// </summary>
    public partial class EmailMessageDependenciesWindow : Window
    {
        public string MessageName { get; private set; }

        private EmailMessage message = null;
        public EmailMessage Message
        {
            get
            {
                // The repository is queried again on each access for as long as GetMessage keeps
                // returning null.
                if (message == null)
                {
                    EmailMessageRepository emailMessageRepository =
                        new EmailMessageRepository();

                    message = emailMessageRepository.GetMessage(MessageName);
                }

                return message;
            }
        }

        public EmailMessageDependenciesWindow(string messageName)
        {
            InitializeComponent();

            // The handlers are registered before DataContext is assigned, so any binding that the
            // assignment sets off finds them already attached.
            DataBindingEvents.AddDataBoundHandler(sensorsListView, new RoutedEventHandler(sensorsListView_DataBound));
            DataBindingEvents.AddDataBoundHandler(groupsListView, new RoutedEventHandler(groupsListView_DataBound));

            MessageName = messageName;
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
