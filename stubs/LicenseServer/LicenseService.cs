// STAND-IN for the maker's licence server client. The real server cannot be had here, so this
// client always refuses: it hands back no key, and a licence is never renewed through it.
// Compiled into the LanleDor assembly by LanleDor/LanleDor.csproj.
using System;

namespace LanleDor.IO.Licensing
{
    public class LicenseService
    {
        public LicenseService(Uri baseUri)
        {
        }

        /// <summary>
        /// Asks the licence server for the current key of an account. Always refused: null.
        /// </summary>
        public string GetLicenseKey(Guid accountId)
        {
            return null;
        }
    }
}
