using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using LanleDor.Net;
using Xunit;

namespace LanleDor.Tests.Common
{
    public class SensorLinkTests
    {
        private const string DataString = ";201F431137710A012304240031AB123400";

        [Fact]
        public void UdpDataStringIsRaisedOnceWithoutItsLineEnd()
        {
            int port;
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }

            var receiver = new UdpReceiver(new IPEndPoint(IPAddress.Loopback, port));
            var received = new BlockingCollection<string>();
            receiver.StringReceived += (s, e) => received.Add(e.ReceivedString);
            receiver.Start();
            try
            {
                using (var sensor = new UdpClient())
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(DataString + "\r\n");
                    sensor.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, port));
                }

                string value;
                Assert.True(received.TryTake(out value, 5000));
                Assert.Equal(DataString, value);
                Assert.False(received.TryTake(out value, 500));
            }
            finally
            {
                receiver.Stop();
            }
        }

        [Fact]
        public void ConsolePacketArrivesWholeAtTheListenerAndTheReplyComesBack()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var endPoint = (IPEndPoint)probe.LocalEndpoint;
            probe.Stop();

            var atService = new BlockingCollection<Packet>();
            var listener = new ChannelListener(endPoint);
            listener.Accepted += duplexer => duplexer.PacketReceived += (s, e) =>
            {
                atService.Add(e.Packet);
                duplexer.Transmitter.Resume(new Packet { Header = "REPLY", Description = "EMERGENCY STATE", Contents = new[] { "True" } });
            };
            listener.Start();

            var atConsole = new BlockingCollection<Packet>();
            var console = new ChannelDuplexer(new TcpIpChannel(endPoint), TransmissionMode.ASynchronous);
            console.PacketReceived += (s, e) => atConsole.Add(e.Packet);
            try
            {
                console.Start(true);
                console.Transmitter.Resume(new Packet { Header = "REQUEST", Description = "SET EMERGENCY", Contents = new[] { "ALL", "" } });

                Packet request, reply;
                Assert.True(atService.TryTake(out request, 5000));
                Assert.Equal("REQUEST", request.Header);
                Assert.Equal("SET EMERGENCY", request.Description);
                Assert.Equal(new[] { "ALL", "" }, request.Contents);
                Assert.True(atConsole.TryTake(out reply, 5000));
                Assert.Equal("EMERGENCY STATE", reply.Description);
                Assert.Equal(new[] { "True" }, reply.Contents);
            }
            finally
            {
                console.Stop();
                listener.Stop();
            }
        }
    }
}
