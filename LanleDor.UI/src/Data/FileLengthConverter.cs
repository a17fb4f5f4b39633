using System;
using System.Globalization;
using System.Windows.Data;

namespace LanleDor.Data
{
    /// <summary>
    /// Shows a file length in bytes as kilobytes (the "KB" its caller names), rounded up, so a 1 byte
    /// file shows 1.
    /// </summary>
    public class FileLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            long length = System.Convert.ToInt64(value, culture);
            return (long)System.Math.Ceiling(length / 1024.0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
