/*
 * Carries the download progress percentage that the update client reports to subscribers.
 */
namespace LanleDor.Updating
{
    using System;

    public class UpdateDownloadProgressChangedEventArgs : EventArgs
    {
        public UpdateDownloadProgressChangedEventArgs(int progressPercentage)
        {
            this.ProgressPercentage = progressPercentage;
        }

        public int ProgressPercentage { get; private set; }
    }
}
