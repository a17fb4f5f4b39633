/*
 * Maps an entry status string to a background brush, used by bindings and by ArchiveEntryGlyph for
 * printed rows. The five known statuses get their shared LanleDorBrushes; any other string, a null
 * value or a non-string value gets the Waiting brush.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using LanleDor.UI;

namespace LanleDor.ArchiveViewer.UI
{
    public class StatusToBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                var status = value as string;
                // The lookup is exact and case-sensitive, because the dictionary uses the default
                // string comparer.
                if (Brushes.ContainsKey(status))
                {
                    return Brushes[status];
                }
            }
            return LanleDorBrushes.Solid.Waiting;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one-way; ConvertBack always returns null.
            return null;
        }

        private static Dictionary<string, Brush> Brushes = new Dictionary<string, Brush>
        {
            {"All Clear", LanleDorBrushes.Solid.AllClear},
            {"Caution", LanleDorBrushes.Solid.Caution},
            {"Warning", LanleDorBrushes.Solid.Warning},
            {"Red Alert", LanleDorBrushes.Solid.RedAlert},
            {"Testing", LanleDorBrushes.Solid.Testing}
        };
    }
}
