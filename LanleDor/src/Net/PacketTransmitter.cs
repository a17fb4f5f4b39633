using System.Collections.Concurrent;
using System.Threading;

namespace LanleDor.Net
{
    /// <summary>
    /// The sending side of a <see cref="ChannelDuplexer"/>.
    /// </summary>
    public class PacketTransmitter
    {
        private readonly BlockingCollection<Packet> queue = new BlockingCollection<Packet>();

        internal PacketTransmitter(TcpIpChannel channel)
        {
            this.Channel = channel;
        }

        public TcpIpChannel Channel { get; private set; }

        /// <summary>
        /// Queues the packet and wakes the sending thread, which writes it to the channel.
        /// </summary>
        public void Resume(Packet packet)
        {
            this.queue.Add(packet);
        }

        internal Packet Next(CancellationToken cancellationToken)
        {
            return this.queue.Take(cancellationToken);
        }
    }
}
