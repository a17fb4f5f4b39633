/*
 * Dialog that edits an existing audio alert group. The group is loaded by name on first access to
 * Group, and the window's controls are bound to it. OK writes the whole object back through the
 * repository and closes with a true result. An exception is reported instead, and the dialog stays
 * open. Ports lists the machine's serial port names in sorted order.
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

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for UpdateAudioAlertGroupWindow.xaml
    /// </summary>
    public partial class UpdateAudioAlertGroupWindow : Window
    {
        private LanleDor.BeltaBex.DAL.Model.AudioAlertGroup group;

        public UpdateAudioAlertGroupWindow(string groupName)
        {
            InitializeComponent();

            this.GroupName = groupName;

            this.DataContext = this;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Whatever the bound controls placed in Group is written as it stands;
                // DialogResult is reached only if the update does not throw.
                UpdateGroup();

                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        private void UpdateGroup()
        {
            AudioAlertGroupRepository repository = new AudioAlertGroupRepository();
            repository.UpdateGroup(this.Group);
        }

        #region Properties

        public string GroupName { get; private set; }

        /// <summary>
        /// The first read fetches the group by GroupName. The same instance is then changed by the
        /// bindings and passed to UpdateGroup, which is why it is cached rather than refetched.
        /// </summary>
        public LanleDor.BeltaBex.DAL.Model.AudioAlertGroup Group
        {
            get
            {
                if (this.group == null)
                {
                    AudioAlertGroupRepository repository = new AudioAlertGroupRepository();
                    this.group = repository.GetGroup(GroupName);
                }

                return this.group;
            }
            private set
            {
                this.group = value;
            }
        }


        public string[] Ports
        {
            get
            {
                // The default string ordering puts COM10 before COM2.
                return SerialPort.GetPortNames().OrderBy(s => s).ToArray();
            }
        }

        #endregion
    }
}
