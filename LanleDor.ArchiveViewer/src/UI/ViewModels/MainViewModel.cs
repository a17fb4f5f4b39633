/*
 * Acts as the top-level view model for the main window. Its constructor creates the
 * ArchiveFileViewModel, which may already start loading a file named on the command line. It also
 * supplies commands to close the window and to show the about window.
 */
namespace LanleDor.ArchiveViewer.UI.ViewModels
{
    using System;
    using System.Windows.Input;
    using LanleDor.UI;
    using LanleDor.UI.Input;

    public sealed class MainViewModel : NotifyPropertyChangedBase
    {
        public MainViewModel() : base()
        {
            this.archiveFileViewModel = new ArchiveFileViewModel();
            // The command parameter is the window to close, given as IClosable. A null parameter
            // does nothing.
            this.CloseCommand = new RelayCommand<IClosable>(closable => { if (closable != null) closable.Close(); });
            this.DisplayAboutWindowCommand = new ActionCommand(this.DisplayAboutWindow);
        }
        
        public ArchiveFileViewModel ArchiveFileViewModel
        {
            get
            {
                return this.archiveFileViewModel;
            }

            private set
            {
                if (!Object.ReferenceEquals(this.archiveFileViewModel, value))
                {
                    this.archiveFileViewModel = value;
                    this.OnPropertyChanged("ArchiveFileViewModel");
                }
            }
        }

        public ICommand CloseCommand
        {
            get;
            private set;
        }

        public ICommand DisplayAboutWindowCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// A new about window is created each time and shown with ShowDialog.
        /// </summary>
        private void DisplayAboutWindow()
        {
            AboutWindow aboutWindow = new AboutWindow();
            aboutWindow.ShowDialog();
        }

        private ArchiveFileViewModel archiveFileViewModel;
    }
}
