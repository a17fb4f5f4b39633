using System.Windows.Controls;
using System.Windows.Media;

namespace LanleDor.UI
{
    /// <summary>
    /// A button that shows an image as its content.
    /// </summary>
    public class ImageButton : Button
    {
        public ImageSource ImageSource
        {
            get { return (this.Content as Image)?.Source; }
            set { this.Content = new Image { Source = value }; }
        }
    }
}
