using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LanleDor.Net
{
    /// <summary>
    /// Receives data strings as UDP datagrams, one string each, on a local address
    /// (setting DataReceptionMethod.UdpPacket).
    /// </summary>
    public class UdpReceiver : Receiver
    {
        private readonly IPEndPoint endPoint;
        private UdpClient client;

        public UdpReceiver(IPEndPoint endPoint)
        {
            this.endPoint = endPoint;
        }

        public override void Start()
        {
            var started = new UdpClient(this.endPoint);
            this.client = started;
            new Thread(() => this.Run(started)) { IsBackground = true }.Start();
        }

        public override void Stop()
        {
            if (this.client != null)
            {
                this.client.Close();
            }
        }

        private void Run(UdpClient udpClient)
        {
            var remote = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                while (true)
                {
                    this.OnStringReceived(Encoding.ASCII.GetString(udpClient.Receive(ref remote)));
                }
            }
            catch (SocketException)
            {
                // Stop closes the socket, which ends the wait for a datagram.
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
