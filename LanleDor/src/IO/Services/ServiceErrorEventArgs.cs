/*
 * Event data holding the exception that made a service start or stop fail; it is read-only.
 */
using System;

namespace LanleDor.IO.Services
{
    public class ServiceErrorEventArgs : EventArgs
    {
        public ServiceErrorEventArgs(Exception exception)
        {
            this.Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
