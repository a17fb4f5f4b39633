using System;
using LanleDor.IO;
using Xunit;

namespace LanleDor.Tests.Common
{
    public class ObfuscatorTests
    {
        [Fact]
        public void SavedSettingsTextReadsBack()
        {
            var text = "[ArchiveFolderPath]=C:\\ProgramData\\LanleDor\\BeltaBex\\Archive\r\n";

            Assert.Equal(text, Obfuscator.Unobfuscate(Obfuscator.Obfuscate(text)));
        }

        [Fact]
        public void PlainLineRaisesTheErrorTheViewerCatches()
        {
            // A raw sensor data string contains ";" and ".", which are not base-64 characters, so
            // decoding fails.
            var ex = Assert.Throws<FormatException>(() => Obfuscator.Unobfuscate(";201F431137710A012301240031TG000000."));

            Assert.Equal("Invalid character in a Base-64 string.", ex.Message);
        }
    }
}
