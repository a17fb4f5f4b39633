using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LanleDor.UI
{
    public static class WindowExtensions
    {
        public static void DisplayInputError(this Window window, string message)
        {
            MessageBox.Show(window, message, "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Shows the window as a dialog; true only when it closed with a DialogResult of true.
        /// </summary>
        public static bool ShowModal(this Window window)
        {
            return window.ShowDialog() == true;
        }

        public static bool IsItemSelected(this Selector selector)
        {
            return selector.SelectedItem != null;
        }

        /// <summary>
        /// Reads the ItemsSource binding's source again, for sources that build a new list on
        /// every read.
        /// </summary>
        public static void ForceBind(this ItemsControl control)
        {
            BindingOperations.GetBindingExpressionBase(control, ItemsControl.ItemsSourceProperty)?.UpdateTarget();
        }

        public static ImageSource ToImageSource(this Icon icon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
