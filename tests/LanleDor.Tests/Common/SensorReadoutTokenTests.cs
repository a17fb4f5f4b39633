/*
 * Tests SensorReadout.TryFromTokens and ToXml. TryFromTokens rebuilds a readout from three tokens:
 * a formalized data string, a display name and a round-trip time. It returns false for a string
 * without its period, a truncated string, an unparseable time or a missing token, and leaves the
 * out value null. A readout older than ExpirySeconds reports IsExpired, and its XML carries the
 * display name, local time, isdataold True and unique ID under /loadmovie/thordata.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using LanleDor.Core.Data;
using Xunit;

namespace LanleDor.Tests.Common
{
    public class SensorReadoutTokenTests
    {
        private const string Formalized = ";201F431837710A012308240812AB123400.";

        [Fact]
        public void BadTokensAreRefused()
        {
            string now = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
            SensorReadout readout;

            Assert.False(SensorReadout.TryFromTokens(new[] { Formalized.TrimEnd('.'), "Roof", now }, out readout));
            Assert.False(SensorReadout.TryFromTokens(new[] { ";2", "Roof", now }, out readout));
            Assert.False(SensorReadout.TryFromTokens(new[] { Formalized, "Roof", "noon" }, out readout));
            Assert.False(SensorReadout.TryFromTokens(new[] { Formalized, "Roof" }, out readout));
            Assert.Null(readout);
        }

        [Fact]
        public void XmlCarriesTheLocalTimeAndMarksAnExpiredReadoutOld()
        {
            // Going five seconds past ExpirySeconds makes the readout expired as soon as it is
            // built.
            var time = DateTime.Now.AddSeconds(-SensorReadout.ExpirySeconds - 5);
            SensorReadout readout;
            Assert.True(SensorReadout.TryFromTokens(new[] { Formalized, "Roof", time.ToString("o", CultureInfo.InvariantCulture) }, out readout));

            var document = new XmlDocument();
            document.LoadXml(readout.ToXml(Encoding.Unicode));
            Assert.True(readout.IsExpired);
            Assert.Equal(time, readout.ServerTime);
            Assert.Equal("Roof", document.SelectSingleNode("/loadmovie/thordata/displayname").InnerText);
            // Both times pass through ToString, so they are compared only to the second, the
            // precision of the default format.
            Assert.Equal(time.ToString(), DateTime.Parse(document.SelectSingleNode("/loadmovie/thordata/localtime").InnerText).ToString());
            Assert.Equal(bool.TrueString, document.SelectSingleNode("/loadmovie/thordata/isdataold").InnerText);
            Assert.Equal("AB1234", document.SelectSingleNode("/loadmovie/thordata/uniqueid").InnerText);
        }
    }
}
