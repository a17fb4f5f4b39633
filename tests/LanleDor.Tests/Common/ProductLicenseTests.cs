/*
 * Tests ProductLicense, which reads its key from a UTF-16 file, and ProductLicenseMonitor. The
 * default key yields a licence that is expired and grants no feature apart from one sensor, and so
 * does a missing file. ChangeKey writes the new key back to the same file, so a new instance reads
 * it. The monitor test sets the static License, LicenseService, AutoRenew and account ID before
 * PerformLicenseCheck, with the service on the loopback address. It expects LicenseExpired to be
 * raised while the key stays the default.
 */
using System;
using System.IO;
using System.Text;
using LanleDor.IO.Licensing;
using Xunit;

namespace LanleDor.Tests.Common
{
    public class ProductLicenseTests
    {
        private static string WriteKeyFile(string key)
        {
            var path = Path.GetTempFileName();
            // The key is written as UTF-16 (Encoding.Unicode), which is also the encoding the
            // changed-key test reads the file back with.
            File.WriteAllText(path, key, Encoding.Unicode);
            return path;
        }

        private static void AssertGrantsNothing(ProductLicense license)
        {
            Assert.True(license.IsExpired);
            Assert.False(license.IsXmlAllowed);
            Assert.False(license.IsWebClientsAllowed);
            Assert.False(license.IsXmlToFtpAllowed);
            Assert.False(license.IsAudioAlertsAllowed);
            Assert.Equal(1, license.SensorsAllowed);
        }

        [Fact]
        public void DefaultKeyFileOrNoFileIsExpiredAndGrantsNoFeature()
        {
            var license = new ProductLicense(WriteKeyFile(ProductLicense.DefaultKey));
            Assert.True(license.IsLoaded);
            Assert.Equal(ProductLicense.DefaultKey, license.Key);
            Assert.False(license.IsAtWarningInterval);
            AssertGrantsNothing(license);

            // The GUID-named path is never created, so no key file exists; the licence still
            // reports the default key.
            var missing = new ProductLicense(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lic"));
            Assert.Equal(ProductLicense.DefaultKey, missing.Key);
            AssertGrantsNothing(missing);
        }

        [Fact]
        public void ChangedKeyIsWrittenBackToTheFile()
        {
            var path = WriteKeyFile(ProductLicense.DefaultKey);
            var license = new ProductLicense(path);

            license.ChangeKey("0000-0000-0000-0001");

            Assert.Equal("0000-0000-0000-0001", File.ReadAllText(path, Encoding.Unicode));
            Assert.Equal("0000-0000-0000-0001", new ProductLicense(path).Key);
        }

        [Fact]
        public void AutoRenewalRefusedByTheServerRaisesLicenseExpired()
        {
            bool expired = false;
            LicenseEventHandler handler = (sender, e) => expired = true;
            ProductLicenseMonitor.License = new ProductLicense(WriteKeyFile(ProductLicense.DefaultKey));
            ProductLicenseMonitor.LicenseService = new LicenseService(new Uri("http://127.0.0.1/"));
            ProductLicenseMonitor.AutoRenew = true;
            ProductLicenseMonitor.AutoRenewalAccountID = Guid.NewGuid().ToString();
            // The handler is removed in finally because the event is static and would otherwise
            // stay attached for later tests.
            ProductLicenseMonitor.LicenseExpired += handler;
            try
            {
                ProductLicenseMonitor.PerformLicenseCheck();
            }
            finally
            {
                ProductLicenseMonitor.LicenseExpired -= handler;
            }

            Assert.True(expired);
            // The refused renewal leaves the monitor's licence on the default key.
            Assert.Equal(ProductLicense.DefaultKey, ProductLicenseMonitor.License.Key);
        }
    }
}
