/*
 * Defines what the window drives: check a version, download the update file, launch it, cancel
 * in-flight work, and report download progress as a percentage.
 */
namespace LanleDor.Updating
{
    using System;
    using System.Threading.Tasks;

    public delegate void UpdateDownloadProgressChangedEventHandler(object sender, UpdateDownloadProgressChangedEventArgs e);

    public interface IUpdateClient
    {
        Task<bool> IsUpdateAvailableAsync(Version currentProductVersion, Uri updateUri = null);

        Task<string> DownloadUpdateAsync(Uri updateUri = null, string downloadToFolder = null);

        void StartUpdate(string updateFileName);

        void CancelAsync();

        event UpdateDownloadProgressChangedEventHandler UpdateDownloadProgressChanged;
    }
}
