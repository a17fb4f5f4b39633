/*
 * Holds an interval; IsInRange includes both ends, so with Low 2 and High 5, values 2 and 5 pass.
 */
namespace LanleDor.BeltaBex.Console.Controls
{
    internal sealed class EnergyRange
    {
        public EnergyRange(double low, double high)
        {
            High = high;
            Low = low;
        }

        public double High { get; set; }

        public double Low { get; set; }

        public bool IsInRange(double value)
        {
            return value >= Low && value <= High;
        }
    }
}
