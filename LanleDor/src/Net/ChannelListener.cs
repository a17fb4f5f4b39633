using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace LanleDor.Net
{
    /// <summary>
    /// Accepts console connections and gives each one a started <see cref="ChannelDuplexer"/>.
    /// </summary>
    public class ChannelListener
    {
        private readonly TcpListener listener;

        public ChannelListener(IPEndPoint endPoint)
        {
            this.listener = new TcpListener(endPoint);
        }

        /// <summary>
        /// Raised for each accepted connection before its duplexer starts, so a handler can
        /// subscribe to PacketReceived and Closed and queue a first packet without missing any.
        /// </summary>
        public event Action<ChannelDuplexer> Accepted;

        public void Start()
        {
            this.listener.Start();
            new Thread(this.Accept) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops accepting; duplexers already handed out stay open until they are stopped.
        /// </summary>
        public void Stop()
        {
            this.listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var duplexer = new ChannelDuplexer(new TcpIpChannel(this.listener.AcceptTcpClient()), TransmissionMode.ASynchronous);
                    var handler = this.Accepted;
                    if (handler != null)
                    {
                        handler(duplexer);
                    }

                    duplexer.Start(true);
                }
            }
            catch (SocketException)
            {
                // Stop ends the wait for a connection.
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
