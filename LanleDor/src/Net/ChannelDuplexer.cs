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
            this.Transmitter = new PacketTransmitter(channel);
            this.Receiver = new PacketReceiver(channel);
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
            lock (this.syncRoot)
            {
                this.Transmitter.Channel.Open();
                this.isReceiving = receive;
                this.cancellation = new CancellationTokenSource();
                CancellationToken token = this.cancellation.Token;
                new Thread(() => this.Send(token)) { IsBackground = true }.Start();
                if (receive)
                {
                    new Thread(() => this.Receive(token)) { IsBackground = true }.Start();
                }
            }
        }

        public void Stop()
        {
            lock (this.syncRoot)
            {
                if (this.cancellation != null)
                {
                    this.cancellation.Cancel();
                }

                this.Transmitter.Channel.Close();
            }
        }

        /// <summary>
        /// Closes the channel and opens it again. Packets still queued are sent on the new
        /// connection.
        /// </summary>
        public void Reset()
        {
            lock (this.syncRoot)
            {
                this.Stop();
                this.Start(this.isReceiving);
            }
        }

        private void Send(CancellationToken token)
        {
            try
            {
                while (true)
                {
                    this.Transmitter.Channel.Write(this.Transmitter.Next(token));
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                this.Fail(token, ex);
            }
        }

        private void Receive(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    Packet packet = this.Receiver.Channel.Read();
                    var handler = this.PacketReceived;
                    if (handler != null)
                    {
                        handler(this, new PacketReceivedEventArgs(packet));
                    }
                }
            }
            catch (Exception ex)
            {
                this.Fail(token, ex);
            }
        }

        /// <summary>
        /// Ends the link once. A closed connection is the normal end and is not reported; errors
        /// after Stop come from Stop closing the channel and are ignored.
        /// </summary>
        private void Fail(CancellationToken token, Exception ex)
        {
            lock (this.syncRoot)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                this.Stop();
            }

            if (!(ex is IOException || ex is ObjectDisposedException))
            {
                ErrorReporting.Report(ex);
            }

            var handler = this.Closed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
