using System;
using System.IO;
using System.Threading;
using LanleDor.Diagnostics;

namespace LanleDor.Net
{
    /// <summary>
    /// Sends and receives packets over one channel, each direction on its own thread.
    /// PacketReceived is raised on the receiving thread.
    /// </summary>
    public class ChannelDuplexer
    {
        private readonly object syncRoot = new object();
        private CancellationTokenSource cancellation;
        private bool isReceiving;

        /// <summary>
        /// Packets are always written by the sending thread; ASynchronous is the only mode.
        /// </summary>
        public ChannelDuplexer(TcpIpChannel channel, TransmissionMode mode)
        {
            Transmitter = new PacketTransmitter(channel);
            Receiver = new PacketReceiver(channel);
        }

        public event EventHandler<PacketReceivedEventArgs> PacketReceived;

        /// <summary>
        /// Raised when the link ends without Stop: the other end closed it, or it failed.
        /// </summary>
        public event EventHandler Closed;

        public PacketTransmitter Transmitter { get; private set; }

        public PacketReceiver Receiver { get; private set; }

        /// <summary>
        /// Opens the channel and starts sending the queued packets; with receive, also starts
        /// raising PacketReceived.
        /// </summary>
        public void Start(bool receive)
        {
            lock (syncRoot)
            {
                Transmitter.Channel.Open();
                isReceiving = receive;
                cancellation = new CancellationTokenSource();
                CancellationToken token = cancellation.Token;
                new Thread(() => Send(token)) { IsBackground = true }.Start();
                if (receive)
                {
                    new Thread(() => Receive(token)) { IsBackground = true }.Start();
                }
            }
        }

        public void Stop()
        {
            lock (syncRoot)
            {
                if (cancellation != null)
                {
                    cancellation.Cancel();
                }

                Transmitter.Channel.Close();
            }
        }

        /// <summary>
        /// Closes the channel and opens it again. Packets still queued are sent on the new
        /// connection.
        /// </summary>
        public void Reset()
        {
            lock (syncRoot)
            {
                Stop();
                Start(isReceiving);
            }
        }

        private void Send(CancellationToken token)
        {
            try
            {
                while (true)
                {
                    Transmitter.Channel.Write(Transmitter.Next(token));
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Fail(token, ex);
            }
        }

        private void Receive(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    Packet packet = Receiver.Channel.Read();
                    var handler = PacketReceived;
                    if (handler != null)
                    {
                        handler(this, new PacketReceivedEventArgs(packet));
                    }
                }
            }
            catch (Exception ex)
            {
                Fail(token, ex);
            }
        }

        /// <summary>
        /// Ends the link once. A closed connection is the normal end and is not reported; errors
        /// after Stop come from Stop closing the channel and are ignored.
        /// </summary>
        private void Fail(CancellationToken token, Exception ex)
        {
            lock (syncRoot)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                Stop();
            }

            if (!(ex is IOException || ex is ObjectDisposedException))
            {
                ErrorReporting.Report(ex);
            }

            var handler = Closed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
