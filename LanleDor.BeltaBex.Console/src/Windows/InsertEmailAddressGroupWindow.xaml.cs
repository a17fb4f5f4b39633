/*
 * Collects a name for a new email address group, checks it, and inserts the group through the
 * repository. The window binds to a fresh EmailAddressGroup through DataContext. Clicking OK
 * validates the text box, inserts Group, and only then sets DialogResult to true. Any failure is
 * reported and the window stays open.
 */
using System;
using System.Windows;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.Diagnostics;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for InsertEmailAddressGroupWindow.xaml
    /// </summary>
    public partial class InsertEmailAddressGroupWindow : Window
    {
        public EmailAddressGroup Group { get; set; }

        public InsertEmailAddressGroupWindow()
        {
            InitializeComponent();
            Group = new EmailAddressGroup();
            DataContext = this;
        }

        #region event handlers

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsValid())
                {
                    CreateGroup();

                    // Reached only when validation passed and the insert did not throw.
                    DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        #endregion

        #region methods

        private void CreateGroup()
        {
            EmailAddressGroupRepository emailAddressGroupRepository = new EmailAddressGroupRepository();

            emailAddressGroupRepository.InsertGroup(Group);
        }

        private bool IsValid()
        {
            // Null or empty text is rejected, but a name made only of spaces passes this check.
            if (string.IsNullOrEmpty(groupNameTextBox.Text))
            {
                this.DisplayInputError("A name for the group must be supplied.");
                return false;
            }

            EmailAddressGroupRepository emailAddressGroupRepository = new EmailAddressGroupRepository();
            // A non-null lookup result means a group with this name already exists, so the insert
            // is not attempted.
            if (emailAddressGroupRepository.GetGroup(groupNameTextBox.Text) != null)
            {
                this.DisplayInputError("An email address group with the supplied " +
                    "name already exists.");

                return false;
            }

            return true;
        }

        #endregion
    }
}
