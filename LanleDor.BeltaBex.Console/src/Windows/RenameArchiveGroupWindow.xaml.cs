/*
 * Dialog that renames an archive group: it keeps the old name it was opened with and passes it,
 * with the typed name, to the repository. An empty name is rejected before any repository call; a
 * RepositoryException is shown as an input error, other exceptions go to ErrorReporting, and
 * either way the dialog stays open.
 */
using System;

using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
    public partial class RenameArchiveGroupWindow
    {
        public RenameArchiveGroupWindow(string groupName)
        {
            InitializeComponent();

            GroupName = groupName;
            DataContext = this;
        }

        public string GroupName { get; private set; }

        public string NewGroupName
        {
            get { return newNameTextBox.Text; }
        }

        void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (IsValid()) {
                try {
                    RenameGroup();
                    DialogResult = true;
                }
                catch (RepositoryException exception) {
                    this.DisplayInputError(exception.Message);
                }
                catch (Exception exception) {
                    ErrorReporting.GetResponse(exception);
                }
            }
        }

        private void RenameGroup()
        {
            new ArchiveGroupRepository().RenameGroup(GroupName, newNameTextBox.Text);
        }

        private bool IsValid()
        {
            // Only null or empty is rejected; a name made of spaces passes to the repository.
            if (string.IsNullOrEmpty(newNameTextBox.Text)) {
                this.DisplayInputError("A new name for the group must be supplied.");
                return false;
            }
            
            return true;
        }
    }
}
