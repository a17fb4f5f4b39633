using System;

namespace LanleDor.IO.Encryption
{
    public class EncryptionException : Exception
    {
        public EncryptionException(bool isAuthorized, string value, string message, Exception innerException)
            : base(message, innerException)
        {
            IsAuthorized = isAuthorized;
            Value = value;
        }

        public bool IsAuthorized { get; private set; }

        /// <summary>
        /// The value that could not be encrypted or decrypted.
        /// </summary>
        public string Value { get; private set; }
    }
}
