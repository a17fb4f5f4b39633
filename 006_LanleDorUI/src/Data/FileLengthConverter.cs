using System;
using System.Globalization;
using System.Windows.Data;

namespace LanleDor.Data
{
    /// <summary>
    /// Shows a file length in bytes in the unit named by the parameter: "KB" gives kilobytes
    /// rounded up, so a 1 byte file shows 1; any other parameter leaves the bytes as they are.
    /// </summary>
    public class FileLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            long length = System.Convert.ToInt64(value, culture);
            return "KB".Equals(parameter) ? (object)(long)System.Math.Ceiling(length / 1024.0) : length;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
