namespace LanleDor.Net
{
    public enum TransmissionMode
    {
        /// <summary>
        /// Packets are queued and written by the duplexer's own sending thread.
        /// </summary>
        ASynchronous
    }
}
