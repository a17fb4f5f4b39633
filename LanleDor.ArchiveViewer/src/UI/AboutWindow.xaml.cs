namespace LanleDor.ArchiveViewer.UI
{
    using System.Windows;
    using LanleDor.UI;

    /// <summary>
    /// Shows the product version and description; it passes itself to the close command.
    /// </summary>
    public partial class AboutWindow : Window, IClosable
    {
        public AboutWindow()
        {
            this.InitializeComponent();
        }
    }
}
