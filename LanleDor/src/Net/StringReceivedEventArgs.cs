/*
 * Event data holding one received string, which is set once in the constructor and is read-only
 * afterwards.
 */
using System;

namespace LanleDor.Net
{
    public class StringReceivedEventArgs : EventArgs
    {
        public StringReceivedEventArgs(string receivedString)
        {
            this.ReceivedString = receivedString;
        }

        public string ReceivedString { get; private set; }
    }
}
