/*
 * An exception with a fixed message, raised when encryption is used before authorization has been
 * performed.
 */
using System;

namespace LanleDor.IO.Encryption
{
    public class EncryptionNotAuthorizedException : Exception
    {
        public EncryptionNotAuthorizedException()
            : base("Unable to use encryption functionality. Encryption authorization has not been performed.")
        {
        }
    }
}
