using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace LanleDor.Net
{
    /// <summary>
    /// A TCP connection that carries packets. On the wire a packet is a 32-bit length followed by
    /// that many bytes: the header, the description, the number of contents (-1 for none) and each
    /// content, the strings written by <see cref="BinaryWriter"/> in UTF-8.
    /// </summary>
    public class TcpIpChannel
    {
        /// <summary>
        /// The packet size used until the service names its own in its ACCESS reply.
        /// </summary>
        private const int DefaultPacketSize = 65536;

        private readonly IPEndPoint endPoint;
        private TcpClient client;
        private BinaryReader reader;
        private BinaryWriter writer;

        /// <summary>
        /// A channel that connects to the end point when it is opened.
        /// </summary>
        public TcpIpChannel(IPEndPoint endPoint)
        {
            this.endPoint = endPoint;
            this.PacketSize = DefaultPacketSize;
        }

        /// <summary>
        /// A channel over a connection a listener has accepted.
        /// </summary>
        public TcpIpChannel(TcpClient client)
            : this((IPEndPoint)null)
        {
            this.client = client;
        }

        /// <summary>
        /// The largest packet, in bytes, that this channel reads.
        /// </summary>
        public int PacketSize { get; set; }

        public void Open()
        {
            if (this.endPoint != null)
            {
                this.client = new TcpClient();
                this.client.Connect(this.endPoint);
            }

            NetworkStream stream = this.client.GetStream();
            this.reader = new BinaryReader(stream, Encoding.UTF8);
            this.writer = new BinaryWriter(stream, Encoding.UTF8);
        }

        public void Close()
        {
            if (this.client != null)
            {
                this.client.Close();
            }
        }

        public void Write(Packet packet)
        {
            var body = new MemoryStream();
            using (var bodyWriter = new BinaryWriter(body, Encoding.UTF8))
            {
                bodyWriter.Write(packet.Header);
                bodyWriter.Write(packet.Description);
                bodyWriter.Write(packet.Contents == null ? -1 : packet.Contents.Length);
                foreach (string content in packet.Contents ?? new string[0])
                {
                    bodyWriter.Write(content);
                }
            }

            byte[] bytes = body.ToArray();
            this.writer.Write(bytes.Length);
            this.writer.Write(bytes);
            this.writer.Flush();
        }

        /// <summary>
        /// Waits for the next packet. Throws EndOfStreamException when the other end has closed the
        /// connection, and BadPacketException for a packet larger than PacketSize or cut short.
        /// </summary>
        public Packet Read()
        {
            int length = this.reader.ReadInt32();
            if (length < 0 || length > this.PacketSize)
            {
                throw new BadPacketException(string.Format("A packet of {0} bytes exceeds the packet size of {1}.", length, this.PacketSize));
            }

            byte[] bytes = this.reader.ReadBytes(length);
            if (bytes.Length < length)
            {
                throw new EndOfStreamException();
            }

            try
            {
                using (var bodyReader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8))
                {
                    var packet = new Packet { Header = bodyReader.ReadString(), Description = bodyReader.ReadString() };
                    int count = bodyReader.ReadInt32();
                    if (count >= 0)
                    {
                        packet.Contents = new string[count];
                        for (int i = 0; i < count; i++)
                        {
                            packet.Contents[i] = bodyReader.ReadString();
                        }
                    }

                    return packet;
                }
            }
            catch (EndOfStreamException)
            {
                throw new BadPacketException("The packet ends before its last field.");
            }
        }
    }
}
