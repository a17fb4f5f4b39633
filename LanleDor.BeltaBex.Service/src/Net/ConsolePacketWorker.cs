namespace LanleDor.BeltaBex.Service.Net
{
    using System.Collections.Generic;

    using LanleDor.Net;

    /// <summary>
    /// Sends each queued packet to every console that has given the service's credential.
    /// </summary>
    public sealed class ConsolePacketWorker : Worker<Packet>
    {
        #region Private Fields

        private readonly List<ChannelDuplexer> consoles;

        #endregion

        #region Constructors

        /// <summary>
        /// The list is shared with the service, which adds and removes consoles under its lock.
        /// </summary>
        public ConsolePacketWorker(List<ChannelDuplexer> consoles)
        {
            this.consoles = consoles;
        }

        #endregion

        #region Worker Overrides

        protected override void OnRun()
        {
            while (!this.DataStore.IsEmpty)
            {
                Packet packet = this.DataStore.Next();

                lock (this.consoles)
                {
                    foreach (ChannelDuplexer console in this.consoles)
                    {
                        console.Transmitter.Resume(packet);
                    }
                }
            }

            this.Pause();
        }

        #endregion
    }
}
