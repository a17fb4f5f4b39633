using System;

namespace LanleDor.BeltaBex.DAL
{
    /// <summary>
    /// Thrown by a delete that would leave e-mail options pointing at nothing.
    /// </summary>
    public class EmailOptionDependencyException : Exception
    {
        public EmailOptionDependencyException(string message)
            : base(message)
        {
        }
    }
}
