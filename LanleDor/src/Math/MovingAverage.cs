namespace LanleDor.Math
{
    /// <summary>
    /// An average that moves as values are added.
    /// </summary>
    public abstract class MovingAverage
    {
        /// <summary>
        /// Adds a value and returns the new average.
        /// </summary>
        public abstract double Add(double value);
    }
}
