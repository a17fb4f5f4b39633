/*
 * An exception of its own type that carries a message and, optionally, the inner exception that
 * caused it, so callers can catch it separately.
 */
namespace LanleDor.Updating
{
    using System;

    public class UpdateException : Exception
    {
        public UpdateException(string message)
            : base(message)
        {
        }

        public UpdateException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
