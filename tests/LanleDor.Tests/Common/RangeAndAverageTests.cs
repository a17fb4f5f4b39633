/*
 * Range.ContainsValue takes the lower bound, the upper bound and the value, and counts both bounds
 * as inside. Coerce clamps a value to the bound it passed, so -5 in 0..10 gives 0 and 12.0 in
 * 0..9.9 gives 9.9.
 */
using LanleDor.Collections;
using LanleDor.Math;
using Xunit;

namespace LanleDor.Tests.Common
{
    public class RangeAndAverageTests
    {
        [Fact]
        public void RangeIsInclusiveAndCoercesToTheNearerBound()
        {
            Assert.True(Range.ContainsValue(0, 10, 10));
            Assert.False(Range.ContainsValue(0.0, 9.9, 10.0));
            Assert.Equal(0, Range.Coerce(0, 10, -5));
            Assert.Equal(9.9, Range.Coerce(0.0, 9.9, 12.0));
            Assert.Equal(5, Range.Coerce(0, 10, 5));
        }

        [Fact]
        public void CircularMovingAverageAveragesTheLastValuesOfItsWindow()
        {
            // With a window of 2, Add returns the mean of the last two values: 4 alone gives 4,
            // then (4+6)/2 = 5, then 4 drops out and (6+8)/2 = 7.
            var average = new CircularMovingAverage(2);

            Assert.Equal(4, average.Add(4));
            Assert.Equal(5, average.Add(6));
            Assert.Equal(7, average.Add(8));
        }
    }
}
