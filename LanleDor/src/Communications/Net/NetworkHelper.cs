namespace LanleDor.Communications.Net
{
    using System;
    using System.Net;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Helper class that incorporates networking functionality such as domain name and IP address validation.
    /// </summary>
    public sealed class NetworkHelper
    {
        // Minimum and maximum port numbers that are valid for a TCP or UDP connection.
        
        /// <summary>
        /// The minimum port number.
        /// </summary>
        public const int MinPortNumber = 1;

        /// <summary>
        /// The maximum port number.
        /// </summary>
        public const int MaxPortNumber = 65535;

        /// <summary>
        /// Only names ending in one of these listed suffixes, all-lowercase or all-uppercase,
        /// match; mixed case such as ".Com" is rejected.
        /// </summary>
        private static readonly Regex HostnameRegex = new Regex(@"^[a-zA-Z0-9\-\.]+\.(us|ca|ru|com|org|net|mil|edu|COM|ORG|NET|MIL|EDU|US|CA|RU)$");
        private static readonly Regex validEmailRegex = new Regex(@"^[\w-]+(\.[\w-]+)*@([a-z0-9-]+(\.[a-z0-9-]+)*?\.[a-z]{2,6}|(\d{1,3}\.){3}\d{1,3})(:\d{4})?$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Determines whether the specified port string is a valid port string, i.e. a value that can be passed to the port constructor.
        /// </summary>
        /// <param name="portString">The port string.</param>
        /// <returns>
        /// 	<c>true</c> if the port string is valid; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsPortValid(string portString)
        {
            // Guards the parse so null and empty give false.
            if (String.IsNullOrEmpty(portString))
                return false;

            int port;
            return int.TryParse(portString, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out port)
                   && IsPortValid(port);
        }

        /// <summary>
        /// Determines whether the specified port value is valid.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <returns>
        /// 	<c>true</c> if the specified port is valid; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsPortValid(int port)
        {
            // Inclusive range 1 to 65535; 0 is rejected.
            return port >= MinPortNumber && port <= MaxPortNumber;
        }

        /// <summary>
        /// Determines whether the specified address is a valid e-mail address.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>
        /// 	<c>true</c> if the address is valid; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsEmailAddressValid(string address)
        {
            return !string.IsNullOrEmpty(address) && validEmailRegex.IsMatch(address);
        }

        /// <summary>
        /// Parses the name of the host from a specified URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        public static string ParseHostName(string url)
        {
            return Regex.Replace(url, @"^([a-zA-Z]+:\/\/)?([^\/]+)(\/.*)?$", @"$2");
        }

        /// <summary>
        /// Determines whether the specified value is a valid IP address.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// 	<c>true</c> if the specified value is an IP address; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsIPAddress(string value)
        {
            // TryParse overwrites this value; only the bool result is used.
            IPAddress address = new IPAddress(0);
            return (IPAddress.TryParse(value, out address));
        }

        /// <summary>
        /// Determines whether the specified hostname is valid.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// 	<c>true</c> if the specified value is hostname; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsHostname(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;

            return HostnameRegex.Match(value).Success;
        }

        /// <summary>
        /// Resolves a string to an IP address.
        /// </summary>
        /// <param name="domainName">The domain name/IP address.</param>
        /// <param name="preferredAddress">The preferred address. (if applicable)</param>
        public static IPAddress ResolveToIP(string domainName, IPAddress preferredAddress)
        {
            // IP literals return without a DNS lookup.
            if (IsIPAddress(domainName))
                return IPAddress.Parse(domainName);
            else if (IsHostname(domainName))
            {
                // May throw SocketException when the name cannot be resolved; callers see that,
                // not null.
                IPHostEntry addr = Dns.GetHostEntry(domainName);
                if (addr.AddressList.Length > 0)
                {
                    // Without a preference, the first address DNS returned is used.
                    if (preferredAddress == null)
                        return addr.AddressList[0];

                    // Check if the preferred address exists in the returned address list for this hostname.
                    lock (addr.AddressList)
                    {

                        foreach (IPAddress ip in addr.AddressList)
                        {
                            // The preferred address wins only if DNS actually lists it for this
                            // host; otherwise the first entry is returned.
                            if (ip.Equals(preferredAddress))
                                return preferredAddress;

                        }
                    }
                    // Falls back to the first address when the preferred one is not listed.
                    return addr.AddressList[0];
                }
                else
                    return null;
            }
            else
                throw new ArgumentException(string.Format("The domain name '{0}' is invalid.", domainName));
        }

        /// <summary>
        /// Resolves the string to an IP address.
        /// </summary>
        /// <param name="domainName">The domain name/IP address.</param>
        public static IPAddress ResolveToIP(string domainName)
        {
            // Same rules as the two-argument overload: invalid names throw ArgumentException, and
            // an empty DNS result gives null.
            return ResolveToIP(domainName, null);
        }
    }
}
