using System;

namespace LanleDor.Diagnostics
{
    /// <summary>
    /// Receives every error reported through <see cref="ErrorReporting"/>.
    /// </summary>
    public interface IErrorListener
    {
        void Log(Exception exception);
    }
}
