using System;

namespace LanleDor.BeltaBex.DAL
{
    /// <summary>
    /// A change the database refused, with a message to show the user, such as a name already taken.
    /// </summary>
    public class RepositoryException : Exception
    {
        public RepositoryException(string message)
            : base(message)
        {
        }
    }
}
