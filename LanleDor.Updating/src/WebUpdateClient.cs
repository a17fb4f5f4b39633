/*
 * Implements IUpdateClient over one WebClient: the check reads a version string from a .txt file
 * beside the update file, and the download saves the update file locally while reporting progress.
 * URIs, folders and credentials not passed in come from AppConfiguration, and common HTTP failures
 * become UpdateException with readable messages.
 */
namespace LanleDor.Updating
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Threading.Tasks;
    using Configuration;

    public class WebUpdateClient : IUpdateClient, IDisposable
    {
        private readonly WebClient client = new WebClient();

        public event UpdateDownloadProgressChangedEventHandler UpdateDownloadProgressChanged;

        public WebUpdateClient(ICredentials credentials = null)
        {
            // Explicit credentials win; otherwise configured ones are used, and with none the
            // requests carry no credentials.
            this.client.Credentials = credentials ?? this.GetCredentialsFromConfiguration();
            this.client.DownloadProgressChanged += (sender, e) => this.OnUpdateDownloadProgressChanged(new UpdateDownloadProgressChangedEventArgs(e.ProgressPercentage));
        }

        public void CancelAsync()
        {
            this.client.CancelAsync();
        }

        public void Dispose()
        {
            this.client.Dispose();
        }

        public async Task<string> DownloadUpdateAsync(Uri updateUri = null, string downloadToFolder = null)
        {
            var usableUpdateUri = updateUri ?? AppConfiguration.UpdateUri;
            // Folder precedence is the argument, then the configured value, then the user temp
            // folder; blank strings count as unset.
            if (string.IsNullOrWhiteSpace(downloadToFolder))
            {
                downloadToFolder = AppConfiguration.DownloadToFolder;
            }
            if (string.IsNullOrWhiteSpace(downloadToFolder))
            {
                downloadToFolder = Path.GetTempPath();
            }
            // The file keeps the server's name, e.g. '/app/Setup.exe' is saved as 'Setup.exe'
            // inside the chosen folder.
            var downloadFileName = Path.Combine(downloadToFolder, Path.GetFileName(usableUpdateUri.LocalPath));

            try
            {
                await this.client.DownloadFileTaskAsync(usableUpdateUri, downloadFileName);
                return downloadFileName;
            }
            catch (WebException ex) when (ex.Message.Contains("404"))
            {
                // HTTP status is recognised by searching the exception message for the code; a
                // WebException matching no filter propagates unchanged.
                throw new UpdateException(
                    $"The update download failed: Unable to find the update file on the server. Was looking for '{usableUpdateUri}'.",
                    ex);
            }
            catch (WebException ex) when (ex.Message.Contains("401"))
            {
                throw new UpdateException("The update check failed: The login credentials supplied were not accepted by the server.", ex);
            }
            catch (WebException ex) when (ex.Status == WebExceptionStatus.RequestCanceled)
            {
                // ApplyUpdate recognises cancellation by this exact message, so changing the text
                // breaks its filter.
                throw new UpdateException("The update was canceled.");
            }
        }

        public void StartUpdate(string updateFileName)
        {
            Process.Start(updateFileName);
        }

        public async Task<bool> IsUpdateAvailableAsync(Version currentProductVersion, Uri updateUri = null)
        {
            var usableUpdateUri = updateUri ?? AppConfiguration.UpdateUri;
            // WebClient runs one operation at a time, so a check while a download or earlier check
            // is running is refused up front.
            if (this.client.IsBusy)
            {
                throw new UpdateException("An update request is already in progress.");
            }
            if (string.IsNullOrWhiteSpace(Path.GetFileName(usableUpdateUri.AbsolutePath)))
            {
                throw new UpdateException("The update URI must be a fully qualified HTTP file URI.");
            }

            var versionUri = new Uri(Path.ChangeExtension(usableUpdateUri.ToString(), "txt"));

            try
            {
                // The file must hold a parseable version string like '1.2.0'; Version throws on
                // anything else, and that exception is not translated.
                var serverVersion = new Version(await this.client.DownloadStringTaskAsync(versionUri));
                // Strictly greater: an equal server version reports no update.
                return serverVersion > currentProductVersion;
            }
            catch (WebException ex) when (ex.Message.Contains("404"))
            {
                throw new UpdateException(
                    $"The update check failed: Unable to find the version file on the server. Was looking for '{versionUri}'.",
                    ex);
            }
            catch (WebException ex) when (ex.Message.Contains("401"))
            {
                throw new UpdateException("The update check failed: The login credentials supplied were not accepted by the server.", ex);
            }
        }

        private void OnUpdateDownloadProgressChanged(UpdateDownloadProgressChangedEventArgs e)
        {
            this.UpdateDownloadProgressChanged?.Invoke(this, e);
        }

        private ICredentials GetCredentialsFromConfiguration()
        {
            ICredentials credentials = null;

            if (!string.IsNullOrWhiteSpace(AppConfiguration.Username) && !string.IsNullOrWhiteSpace(AppConfiguration.Password))
            {
                credentials = new NetworkCredential(AppConfiguration.Username, AppConfiguration.Password);
            }

            return credentials;
        }
    }
}
