using System;

namespace LanleDor.Net
{
    /// <summary>
    /// A packet that cannot be read or does not hold what its header and description call for.
    /// </summary>
    public class BadPacketException : Exception
    {
        public BadPacketException()
            : base("The packet is malformed.")
        {
        }

        public BadPacketException(string message)
            : base(message)
        {
        }
    }
}
