using System;
using System.IO;
using System.Linq;
using LanleDor.Core.Data;
using LanleDor.Diagnostics.Testing;
using Xunit;

namespace LanleDor.Tests.Common
{
    public class TestSequenceTests
    {
        [Fact]
        public void ShippedSequenceIsFoundAndPlaysASelfTestThatPasses()
        {
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestSequences");

            var sequence = DataStringTestSequence.GetAvailableTestSequences(folder).FindByName("Standard Self-Test");

            Assert.NotNull(sequence);
            Assert.Equal(6, sequence.BaseCount);
            Assert.All(sequence.DataStrings, s => Assert.True(DataStringParser.IsDataStringValid(s)));
            Assert.Equal(
                new[] { TestStatus.None, TestStatus.InProgress, TestStatus.InProgress, TestStatus.InProgress, TestStatus.Passed, TestStatus.None },
                sequence.DataStrings.Select(s => DataStringParser.ParseTestResult(s).Status).ToArray());
        }
    }
}
