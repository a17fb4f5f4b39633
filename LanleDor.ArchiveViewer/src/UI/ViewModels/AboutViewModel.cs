/*
 * Supplies the about window's version and description text and a command that closes the window
 * passed to it.
 */
namespace LanleDor.ArchiveViewer.UI.ViewModels
{
    using System.Windows.Input;
    using LanleDor.IO;
    using LanleDor.UI;
    using LanleDor.UI.Input;

    public class AboutViewModel : NotifyPropertyChangedBase
    {
        public AboutViewModel()
        {
            // The command parameter is the window to close, given as IClosable. A null parameter
            // does nothing.
            this.CloseCommand = new RelayCommand<IClosable>(closable => { if (closable != null) closable.Close(); });
        }

        public string ApplicationVersion
        {
            get
            {
                // The version is read on every get and is not cached.
                return Environment.ProductVersion;
            }
        }

        public string ApplicationDescription
        {
            get
            {
                return "Provides functionality for viewing, filtering, sorting and printing archive data.";
            }
        }
        
        public ICommand CloseCommand
        {
            get;
            private set;
        }
    }
}
