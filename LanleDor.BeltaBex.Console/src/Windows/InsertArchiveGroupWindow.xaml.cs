/*
 * Creates a new archive group in a dialog bound to a fresh ArchiveGroup. OK checks the name and
 * inserts the group through the repository, then closes with DialogResult true. Any exception
 * raised while validating or inserting goes to ErrorReporting instead.
 */
using System.Windows;
using System.Windows.Controls;
using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;
using Button = System.Windows.Controls.Button;

namespace LanleDor.BeltaBex.Console.Windows
{
    /// <summary>
    /// Interaction logic for InsertArchiveGroupWindow.xaml
    /// </summary>
    public partial class InsertArchiveGroupWindow : Window
    {
        public InsertArchiveGroupWindow()
        {
            this.InitializeComponent();
            this.Group = new ArchiveGroup();
            // Group is created before the data context is set, so the bindings attach to that
            // instance from the start.
            this.DataContext = this;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.IsValid())
                {
                    this.CreateGroup();
                    DialogResult = true;
                }
            }
            catch (System.Exception ex)
            {
                // DialogResult is left unset here, so the dialog stays open after the error is
                // reported.
                ErrorReporting.GetResponse(ex, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        private void CreateGroup()
        {
            ArchiveGroupRepository repo = new ArchiveGroupRepository();
            // Group already holds whatever the form's bindings wrote into it.
            repo.InsertGroup(this.Group);
        }

        private bool IsValid()
        {
            // The check reads the text box directly rather than Group.
            if (string.IsNullOrEmpty(this.groupNameTextBox.Text))
            {
                this.DisplayInputError("A name for the group must be supplied.");
                return false;
            }
            ArchiveGroupRepository repo = new ArchiveGroupRepository();
            // A non-null lookup result means the name is taken, so duplicates are refused before
            // any insert.
            if (repo.GetGroup(this.groupNameTextBox.Text) != null)
            {
                this.DisplayInputError("An archive group with the supplied name already exists.");
                return false;
            }
            return true;
        }

        public ArchiveGroup Group { get; set; }
    }
}
