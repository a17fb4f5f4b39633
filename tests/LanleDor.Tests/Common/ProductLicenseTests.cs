using LanleDor.IO.Licensing;
using Xunit;

namespace LanleDor.Tests.Common
{
    public class ProductLicenseTests
    {
        [Fact]
        public void DefaultKeyIsExpired()
        {
            var license = new ProductLicense();
            license.Load(ProductLicense.DefaultKey);

            Assert.True(license.IsLoaded);
            Assert.True(license.IsExpired);
            Assert.False(license.IsAtWarningInterval);
        }
    }
}
