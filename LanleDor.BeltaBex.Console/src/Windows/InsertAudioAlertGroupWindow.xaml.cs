/*
 * Dialog that creates an audio alert group. Its controls bind to a new AudioAlertGroup created in
 * the constructor. OK checks that a name is present and not already taken, inserts the group and
 * closes with a true result. The caller then reads Group to find the new name. Ports supplies the
 * machine's serial port names in sorted order.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for InsertAudioAlertGroupWindow.xaml
    /// </summary>
    public partial class InsertAudioAlertGroupWindow : Window
    {
        public InsertAudioAlertGroupWindow()
        {
            InitializeComponent();

            this.Group = new AudioAlertGroup();

            this.DataContext = this;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsValid())
                {
                    CreateGroup();

                    // DialogResult is set only after the insert returns, so an exception leaves
                    // the dialog open and is reported instead.
                    this.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        private void CreateGroup()
        {
            AudioAlertGroupRepository repository = new AudioAlertGroupRepository();
            repository.InsertGroup(this.Group);
        }

        private bool IsValid()
        {
            // Null or empty names are rejected; a name made only of spaces passes this check.
            if (string.IsNullOrEmpty(this.groupNameTextBox.Text))
            {
                this.DisplayInputError("A name for the group must be supplied.");
                return false;
            }

            AudioAlertGroupRepository repository = new AudioAlertGroupRepository();
            // Any non-null lookup result for the typed name counts as taken. The uniqueness check
            // and the insert are separate repository calls.
            if (repository.GetGroup(groupNameTextBox.Text) != null)
            {
                this.DisplayInputError("An audio alert group with the supplied name already exists.");
                return false;
            }

            return true;
        }

        #region Properties

        public AudioAlertGroup Group
        {
            get;
            set;
        }

        public string[] Ports
        {
            get
            {
                // The default string ordering is used, so COM10 sorts before COM2.
                return SerialPort.GetPortNames().OrderBy(s => s).ToArray();
            }
        }

        #endregion
    }
}
