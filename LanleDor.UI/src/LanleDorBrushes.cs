using System.Windows.Media;

namespace LanleDor.UI
{
    /// <summary>
    /// The colours of the sensor states. The brushes are frozen, so any thread may use them.
    /// </summary>
    public static class LanleDorBrushes
    {
        public static class Solid
        {
            public static SolidColorBrush Waiting { get { return Brushes.LightGray; } }

            public static SolidColorBrush AllClear { get { return Brushes.LightGreen; } }

            public static SolidColorBrush Caution { get { return Brushes.Yellow; } }

            public static SolidColorBrush Warning { get { return Brushes.Orange; } }

            public static SolidColorBrush RedAlert { get { return Brushes.DarkRed; } }

            public static SolidColorBrush TestFailed { get { return Brushes.MediumPurple; } }

            public static SolidColorBrush Testing { get { return Brushes.LightBlue; } }

            public static SolidColorBrush DataOld { get { return Brushes.Gray; } }
        }
    }
}
