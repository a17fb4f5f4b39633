using System;
using System.Globalization;
using LanleDor.IO.Ports;

namespace LanleDor.BeltaBex.Core.Media
{
    /// <summary>
    /// Plays the numbered sounds of a DAP audio device attached to a COM port.
    /// </summary>
    public sealed class DapController : IDisposable
    {
        private readonly ComPort port;

        public DapController(string comPort)
        {
            port = new ComPort(comPort);
        }

        public void Connect()
        {
            port.Open();
        }

        /// <summary>
        /// Sends the sound number as text, ended by a carriage return.
        /// </summary>
        public void Play(int soundNo)
        {
            port.Write(soundNo.ToString(CultureInfo.InvariantCulture) + "\r");
        }

        public void Dispose()
        {
            port.Close();
        }
    }
}
