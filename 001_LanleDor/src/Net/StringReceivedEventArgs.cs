using System;

namespace LanleDor.Net
{
    public class StringReceivedEventArgs : EventArgs
    {
        public StringReceivedEventArgs(string receivedString)
        {
            ReceivedString = receivedString;
        }

        public string ReceivedString { get; private set; }
    }
}
