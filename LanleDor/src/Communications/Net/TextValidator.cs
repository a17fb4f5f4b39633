namespace LanleDor.Communications.Net
{
    using LanleDor.IO;

    /// <summary>
    /// Text validator that is used for enforcing that, when a field is typed, it displays the proper
    /// text on invalid input.
    /// </summary>
    public sealed class NetworkPortTextValidator : LanleDor.IO.TextValidator
    {
        /// <summary>
        /// Constructs a new NetworkPortTextValidator.
        /// </summary>
        public NetworkPortTextValidator()
        {
            // The range in the message comes from the same constants IsPortValid checks, so the
            // text stays in step with the rule.
            TextOnInvalid = string.Format("Port must be a valid number between {0} and {1}.",
                NetworkHelper.MinPortNumber, NetworkHelper.MaxPortNumber);
        }

        /// <summary>
        /// Determines whether the specified string value is valid.
        /// </summary>
        /// <param name="s">The string to validate.</param>
        public override bool IsValid(string s)
        {
            int number;
            // Parsing uses the invariant culture and integer style, so leading or trailing
            // whitespace and a sign are accepted, while group separators and decimals fail. A
            // value beyond int range fails to parse rather than overflowing.
            return int.TryParse(s,
        System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out number)
       && NetworkHelper.IsPortValid(number);
        }
    }

    /// <summary>
    /// Text validator that is used for validating a network address, such as a domain name or IP address.
    /// </summary>
    public sealed class NetworkAddressTextValidator : LanleDor.IO.TextValidator
    {
        /// <summary>
        /// Constructs a new NetworkAddressTextValidator.
        /// </summary>
        public NetworkAddressTextValidator()
        {
            TextOnInvalid = "The address must be a valid IP address or domain name.";
        }

        /// <summary>
        /// Determines whether the specified string value is valid.
        /// </summary>
        /// <param name="s">The string to validate.</param>
        public override bool IsValid(string s)
        {
            return NetworkHelper.IsHostname(s) || NetworkHelper.IsIPAddress(s);
        }
    }

    /// <summary>
    /// Text validator that is used for enforcing that, when a field is typed, it displays the proper
    /// text on invalid input.
    /// </summary>
    public sealed class EmailAddressTextValidator : LanleDor.IO.TextValidator
    {
        /// <summary>
        /// Constructs a new EmailAddressTextValidator.
        /// </summary>
        public EmailAddressTextValidator()
        {
            TextOnInvalid = "The value must be an email address.";
        }

        /// <summary>
        /// Determines whether the specified string value is valid.
        /// </summary>
        /// <param name="s">The string to validate.</param>
        public override bool IsValid(string s)
        {
            // Null and empty input return false here rather than throwing.
            return NetworkHelper.IsEmailAddressValid(s);
        }
    }
}
