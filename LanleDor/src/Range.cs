namespace LanleDor
{
    /// <summary>
    /// An inclusive range from minimum to maximum.
    /// </summary>
    public class Range<T>
    {
        private readonly T minimum;
        private readonly T maximum;

        public Range(T minimum, T maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }
    }
}
