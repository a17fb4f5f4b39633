namespace LanleDor.Net
{
    /// <summary>
    /// The receiving side of a <see cref="ChannelDuplexer"/>.
    /// </summary>
    public class PacketReceiver
    {
        internal PacketReceiver(TcpIpChannel channel)
        {
            this.Channel = channel;
        }

        public TcpIpChannel Channel { get; private set; }
    }
}
