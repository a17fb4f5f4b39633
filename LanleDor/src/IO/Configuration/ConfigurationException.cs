using System;

namespace LanleDor.IO.Configuration
{
    /// <summary>
    /// Raised when the program's configuration cannot be used.
    /// </summary>
    public class ConfigurationException : Exception
    {
    }
}
