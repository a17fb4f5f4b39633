/*
 * Carries the ProductLicense an event was raised for to its handlers; the reference is set once in
 * the constructor and only read afterwards.
 */
using System;

namespace LanleDor.IO.Licensing
{
    public sealed class LicenseEventArgs : EventArgs
    {
        /// <summary>
        /// A reference to the product license that the event was raised for.
        /// </summary>
        private ProductLicense license;

        public LicenseEventArgs(ProductLicense license)
        {
            this.license = license;
        }

        public ProductLicense License
        {
            get { return license; }
        }
    }
}
