namespace LanleDor.Math
{
    /// <summary>
    /// The average of the last values added, at most as many as the window holds; each new value
    /// replaces the oldest once the window is full.
    /// </summary>
    public class CircularMovingAverage : MovingAverage
    {
        private readonly double[] values;
        private int count;
        private int next;

        public CircularMovingAverage(int windowSize)
        {
            this.values = new double[windowSize];
        }

        public override double Add(double value)
        {
            this.values[this.next] = value;
            this.next = (this.next + 1) % this.values.Length;
            if (this.count < this.values.Length)
            {
                this.count++;
            }

            double sum = 0;
            for (int i = 0; i < this.count; i++)
            {
                sum += this.values[i];
            }

            return sum / this.count;
        }
    }
}
