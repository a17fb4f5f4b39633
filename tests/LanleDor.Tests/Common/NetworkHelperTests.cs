/*
 * Checks that NetworkHelper.ParseHostName returns only the host, whether the URL has a scheme and
 * path, a scheme alone, or no scheme at all.
 */
using LanleDor.Communications.Net;
using Xunit;

namespace LanleDor.Tests.Common
{
    public class NetworkHelperTests
    {
        [Theory]
        [InlineData("ftp://ftp.example.com/live/AB1234.xml")]
        [InlineData("http://ftp.example.com")]
        [InlineData("ftp.example.com")]
        public void HostNameIsTakenFromTheUrl(string url)
        {
            Assert.Equal("ftp.example.com", NetworkHelper.ParseHostName(url));
        }
    }
}
