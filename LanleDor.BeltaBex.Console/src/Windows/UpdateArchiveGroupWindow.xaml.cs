/*
 * Edits an existing archive group, identified by the name passed to the constructor. The group is
 * loaded from the repository the first time Group is read, and OK saves it back with UpdateGroup.
 * A failed save is passed to ErrorReporting.
 */
using System.Windows;
using System.Windows.Controls;
using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using Button = System.Windows.Controls.Button;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for UpdateArchiveGroupWindow.xaml
    /// </summary>
    public partial class UpdateArchiveGroupWindow : Window
    {
        private ArchiveGroup group;

        public UpdateArchiveGroupWindow(string groupName)
        {
            this.InitializeComponent();
            this.GroupName = groupName;
            // GroupName is assigned first, so the first binding read of Group looks up the correct
            // group.
            this.DataContext = this;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // No validation runs before the group is saved.
                this.UpdateGroup();
                DialogResult = true;
            }
            catch (System.Exception ex)
            {
                // The dialog remains open because DialogResult is not set on failure.
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        private void UpdateGroup()
        {
            ArchiveGroupRepository repo = new ArchiveGroupRepository();
            repo.UpdateGroup(this.Group);
        }

        public string GroupName { get; private set; }

        public ArchiveGroup Group
        {
            get
            {
                // The loaded group is cached in the field. If the lookup returns null, the next
                // read queries the repository again.
                if (group == null)
                {
                    ArchiveGroupRepository repo = new ArchiveGroupRepository();
                    this.group = repo.GetGroup(GroupName);
                }
                return group;
            }
            private set
            {
                group = value;
            }
        }
    }
}
