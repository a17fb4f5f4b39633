namespace LanleDor.ArchiveViewer.UI
{
    using System.Windows;
    using LanleDor.UI;

    /// <summary>
    /// The main window; its view model is created in the xaml and it passes itself to the close
    /// command.
    /// </summary>
    public partial class MainWindow : Window, IClosable
    {
        public MainWindow()
        {
            this.InitializeComponent();
        }
    }
}
