using System;

namespace LanleDor.Net
{
    /// <summary>
    /// Receives sensor data strings, one per line, from a serial port or from UDP datagrams.
    /// </summary>
    public abstract class Receiver
    {
        public event EventHandler<StringReceivedEventArgs> StringReceived;

        public abstract void Start();

        public abstract void Stop();

        /// <summary>
        /// Raises StringReceived without the line end the source sent (CR, or CR LF), because the
        /// parser accepts only the bare 25, 35 or 36 characters.
        /// </summary>
        protected void OnStringReceived(string value)
        {
            var handler = this.StringReceived;
            if (handler != null)
            {
                handler(this, new StringReceivedEventArgs(value.TrimEnd('\r', '\n')));
            }
        }
    }
}
