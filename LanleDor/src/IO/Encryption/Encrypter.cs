/*
 * Turns strings and byte arrays into Base64 text of their UTF-16 (little-endian) bytes and back,
 * gated by one process-wide flag. TryAuthorize must succeed before any Encrypt or Decrypt call;
 * until then, or after a later call with a non-matching key, every one of them throws
 * EncryptionNotAuthorizedException. The byte-array overloads use the same UTF-16 and Base64
 * conversions as the string ones, and null or empty input yields an empty result rather than an
 * exception.
 */
using System;
using System.Text;
using LanleDor.Core.Extensibility;

namespace LanleDor.IO.Encryption
{
    public static class Encrypter
    {
        #region Fields
        private const string KEY = "<encryption-authorization-key>";
        private const string AUTHORIZATION_ERROR_MSG = "Unable to use encryption functionality. Encryption authorization has not been performed.";

        /// <summary>
        /// Shared by all callers in the process; only TryAuthorize writes it.
        /// </summary>
        private static bool isAuthorized;
        #endregion
        #region Methods
        public static bool TryAuthorize(string key)
        {
            // Assigned on every call, so a wrong key revokes an authorization granted earlier.
            isAuthorized = (key == KEY);

            return isAuthorized;
        }
        /// <summary>
        /// Encrypts a string using the Unicode character set.
        /// </summary>
        /// <param name="value">The value that should be encrypted.</param>
        /// <returns>The value encrypted in base 64.</returns>
        public static string Encrypt(string value)
        {
            if (isAuthorized)
            {
                // Null and empty both become an empty string, so Decrypt(Encrypt(null)) gives an
                // empty string rather than null.
                if (String.IsNullOrEmpty(value))
                {
                    return String.Empty;
                }
                // Example: "A" is the UTF-16 bytes 41 00, which Base64 encodes as "QQA=".
                return Convert.ToBase64String(Encoding.Unicode.GetBytes(value));
            }
            else
            {
                throw new EncryptionNotAuthorizedException();
            }
        }
        /// <summary>
        /// Encrypts a byte array using the Unicode character set.
        /// </summary>
        /// <param name="buffer">The value that should be encrypted.</param>
        /// <returns>A new byte array with the value encrypted.</returns>
        public static byte[] Encrypt(byte[] buffer)
        {
            if (isAuthorized)
            {
                if (Arrays.IsNullOrEmpty(buffer))
                {
                    return new byte[] { };
                }

                // Reads the buffer as UTF-16 text, encodes it as the string overload does, then
                // returns the UTF-16 bytes of the Base64 text; for { 0x41, 0x00 } that is the 8
                // bytes of "QQA=".
                return Encoding.Unicode.GetBytes(Encrypt(Encoding.Unicode.GetString(buffer, 0, buffer.Length)));
            }
            else
            {
                throw new EncryptionNotAuthorizedException();
            }
        }
        /// <summary>
        /// Decrypts a string using the Unicode character set.
        /// </summary>
        /// <param name="value">The base 64 value that should be decrypted.</param>
        /// <returns>The value decrypted.</returns>
        public static string Decrypt(string value)
        {
            string result;

            if (isAuthorized)
            {
                if (String.IsNullOrEmpty(value))
                {
                    return String.Empty;
                }
                // Only malformed Base64 is caught and wrapped, with the offending value in the
                // message; other exceptions propagate unchanged.
                try
                {
                    byte[] buffer = Convert.FromBase64String(value);

                    result = Encoding.Unicode.GetString(buffer, 0, buffer.Length);
                }
                catch (FormatException ex)
                {
                    throw new EncryptionException(isAuthorized, value, string.Format("Unable to decrypt {0} - Value was not in a valid format.", value), ex);
                }
            }
            else
            {
                throw new EncryptionNotAuthorizedException();
            }

            return result;
        }
        /// <summary>
        /// Decrypts a byte array using the Unicode character set.
        /// </summary>
        /// <param name="buffer">The value that should be decrypted.</param>
        /// <returns>A new byte array with the value decrypted.</returns>
        public static byte[] Decrypt(byte[] buffer)
        {
            string stringValue;
            byte[] result;

            if (isAuthorized)
            {
                if (Arrays.IsNullOrEmpty(buffer))
                {
                    return new byte[] { };
                }

                // The buffer must hold UTF-16 Base64 text as produced by the byte overload of
                // Encrypt; decoding that text returns the original bytes.
                stringValue = Encoding.Unicode.GetString(buffer, 0, buffer.Length);
                
                try
                {
                    result = Convert.FromBase64String(stringValue);
                }
                catch (FormatException ex)
                {
                    throw new EncryptionException(isAuthorized, stringValue, string.Format("Unable to decrypt {0} - Value was not in a valid format.", stringValue), ex);
                }
            }
            else
            {
                throw new EncryptionNotAuthorizedException();
            }
            return result;
        }
        #endregion
        #region Properties
        public static bool IsAuthorized
        {
            get { return isAuthorized; }
        }
        #endregion
    }
}
