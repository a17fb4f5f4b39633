/*
 * Event data holding one received Packet, which is set once in the constructor.
 */
using System;

namespace LanleDor.Net
{
    public class PacketReceivedEventArgs : EventArgs
    {
        public PacketReceivedEventArgs(Packet packet)
        {
            this.Packet = packet;
        }

        public Packet Packet { get; private set; }
    }
}
