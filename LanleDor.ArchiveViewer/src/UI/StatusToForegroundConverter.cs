/*
 * Maps an entry status string to a text brush for bindings, using brushes created here for the
 * five known statuses and black for anything else, including null or non-string values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace LanleDor.ArchiveViewer.UI
{
    public class StatusToForegroundConverter : IValueConverter
    {
        private static Dictionary<string, Brush> Brushes = new Dictionary<string, Brush>
        {
            {"All Clear", new SolidColorBrush(Colors.Green)},
            {"Caution", new SolidColorBrush(Color.FromRgb(32, 32, 32))},
            {"Warning", new SolidColorBrush(Colors.Black)},
            {"Red Alert", new SolidColorBrush(Color.FromRgb(255, 128, 128))},
            {"Testing", new SolidColorBrush(Colors.Blue)}
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                var status = value as string;
                // The lookup is exact and case-sensitive, so "warning" falls through to the black
                // fallback.
                if (Brushes.ContainsKey(status))
                {
                    return Brushes[status];
                }
            }
            // The fallback is a new black brush on every call, while each known status reuses one
            // shared brush instance.
            return new SolidColorBrush(Colors.Black);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter; ConvertBack always returns null.
            return null;
        }
    }
}
