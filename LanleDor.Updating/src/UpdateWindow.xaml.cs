/*
 * Checks for an update as soon as the window loads, then offers an update button that downloads
 * and launches the update file through the injected IUpdateClient. The progress grid and the
 * result grid are toggled so only one shows at a time, and the client's progress event drives the
 * bar. Closing the window cancels any request still in flight.
 */
namespace LanleDor.Updating
{
    using System;
    using System.ComponentModel;
    using System.Windows;

    public partial class UpdateWindow : Window
    {
        private readonly IUpdateClient client;
        private readonly Version currentVersion;

        public UpdateWindow(IUpdateClient client, Version version)
        {
            this.InitializeComponent();
            this.client = client;
            this.currentVersion = version;

            // Subscribed once here so every download this window starts moves the progress bar.
            this.client.UpdateDownloadProgressChanged += this.Client_UpdateDownloadProgressChanged;
        }
        void Client_UpdateDownloadProgressChanged(object sender, UpdateDownloadProgressChangedEventArgs e)
        {
            this.progressBar.Value = e.ProgressPercentage;
        }
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.CheckIsUpdateAvailable();
        }
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling an in-flight download makes the client throw its 'canceled'
            // UpdateException, which ApplyUpdate absorbs.
            this.client.CancelAsync();
        }
        private void UpdateNowButton_Click(object sender, RoutedEventArgs e)
        {
            this.ApplyUpdate();
        }
        void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void ApplyUpdate()
        {
            this.progressBar.Value = 0;
            this.progressGrid.Visibility = Visibility.Visible;
            this.updateCheckResultGrid.Visibility = Visibility.Hidden;

            // The first filter matches the exact message WebUpdateClient throws on cancel, so
            // closing mid-download shows no error; any other failure, including WebExceptions the
            // client does not translate, is shown and the result grid restored.
            try
            {
                this.progressLabel.Content = "Downloading Update...";
                var updateFile = await this.client.DownloadUpdateAsync();
                // Reached only after the file is fully saved; the progress grid stays visible
                // after launch.
                this.client.StartUpdate(updateFile);
            }
            catch (UpdateException uex) when (uex.Message == "The update was canceled.")
            {
                // Absorb exception.
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
                this.progressGrid.Visibility = Visibility.Hidden;
                this.updateCheckResultGrid.Visibility = Visibility.Visible;
            }
        }
        private async void CheckIsUpdateAvailable()
        {
            var isUpdateAvailable = false;
            this.progressLabel.Content = "Checking Availability...";
            this.progressBar.Value = 0;
            this.progressGrid.Visibility = Visibility.Visible;
            this.updateCheckResultGrid.Visibility = Visibility.Hidden;
            try
            {
                isUpdateAvailable = await this.client.IsUpdateAvailableAsync(this.currentVersion);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
            }

            this.progressGrid.Visibility = Visibility.Hidden;
            this.updateCheckResultGrid.Visibility = Visibility.Visible;
            // If the check threw, isUpdateAvailable is still false, so after the error the window
            // also reports that no update is available.
            if (isUpdateAvailable)
            {
                this.updateCheckResultLabel.Content = "An Update is Available.";
                this.updateNowButton.Visibility = Visibility.Visible;
            }
            else
            {
                this.updateCheckResultLabel.Content = "No Update is Available.";
                this.updateNowButton.Visibility = Visibility.Hidden;
            }
        }
    }
}
