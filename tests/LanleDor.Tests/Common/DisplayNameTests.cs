/*
 * Checks UnitReadout.IsDisplayNameValid: a name needs at least one letter or digit, and besides
 * those only apostrophes and spaces are accepted, so "Roof<1>" fails on its angle brackets.
 */
using LanleDor.Core.Data;
using Xunit;

namespace LanleDor.Tests.Common
{
    public class DisplayNameTests
    {
        [Theory]
        [InlineData("O'Hare 2", true)]
        [InlineData(" ' ", false)]
        [InlineData("Roof<1>", false)]
        public void DisplayNameNeedsALetterOrDigitAndAllowsOnlyApostrophesAndSpacesBeside(string name, bool valid)
        {
            Assert.Equal(valid, UnitReadout.IsDisplayNameValid(name));
        }
    }
}
