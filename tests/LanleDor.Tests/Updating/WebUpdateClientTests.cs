/*
 * Runs the update client against a local HTTP server that serves byte arrays by URL path,
 * optionally demands one exact Basic Authorization header, and otherwise answers 404. Each test
 * fills the shared files map and, if needed, the required header, then calls the client against an
 * installer URI. The server loop runs from construction until Dispose closes the listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LanleDor.Updating;
using Xunit;

namespace LanleDor.Tests.Updating
{
    // The update server is an HttpListener on 127.0.0.1; the client's credentials come from App.config's "updating" section.
    public class WebUpdateClientTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        private readonly Uri updateUri;
        /// <summary>
        /// Null means the server accepts every request; a test sets it to make the server answer
        /// 401 to any request whose header differs.
        /// </summary>
        private string requiredAuthorization;

        public WebUpdateClientTests()
        {
            // Binding port 0 lets the OS pick a free loopback port, which is read and then
            // released for the HttpListener prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            this.listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            this.listener.Start();
            this.updateUri = new Uri($"http://127.0.0.1:{port}/updates/BeltaBexSetup.exe");
            // Serve is started without being awaited and runs for the lifetime of this test
            // instance.
            Task.Run(this.Serve);
        }

        public void Dispose()
        {
            // Closing the listener makes the pending GetContextAsync throw, which is how Serve
            // leaves its loop.
            this.listener.Close();
        }

        [Theory]
        [InlineData("3.1.0.0", true)]
        [InlineData("3.0.2.0", false)]
        public async Task ComparesServerVersion(string serverVersion, bool expected)
        {
            this.files["/updates/BeltaBexSetup.txt"] = Encoding.ASCII.GetBytes(serverVersion);
            using (var client = new WebUpdateClient())
            {
                Assert.Equal(expected, await client.IsUpdateAvailableAsync(new Version(3, 0, 2, 0), this.updateUri));
            }
        }

        [Fact]
        public async Task DownloadSavesInstallerInFolder()
        {
            var installer = new byte[] { 0x4D, 0x5A, 0, 1, 2, 255 };
            this.files["/updates/BeltaBexSetup.exe"] = installer;
            // A fresh GUID-named folder keeps runs apart, and the finally block removes it
            // recursively.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using (var client = new WebUpdateClient())
                {
                    var file = await client.DownloadUpdateAsync(this.updateUri, folder);
                    // The saved file name is the last segment of the update URI.
                    Assert.Equal(Path.Combine(folder, "BeltaBexSetup.exe"), file);
                    Assert.Equal(installer, File.ReadAllBytes(file));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task MissingVersionFileGivesUpdateException()
        {
            using (var client = new WebUpdateClient())
            {
                // No file is registered here, so the server answers 404 for the version file.
                var ex = await Assert.ThrowsAsync<UpdateException>(() => client.IsUpdateAvailableAsync(new Version(3, 0), this.updateUri));
                Assert.StartsWith("The update check failed: Unable to find the version file on the server.", ex.Message);
            }
        }

        [Fact]
        public async Task SendsSectionCredentialsWhenAsked()
        {
            // The first client is built with no credentials, so it passes only if the
            // configuration section supplies this user and password; the second gets a wrong
            // password and must fail.
            this.requiredAuthorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("operator:secret"));
            this.files["/updates/BeltaBexSetup.txt"] = Encoding.ASCII.GetBytes("3.1");
            using (var client = new WebUpdateClient())
            {
                Assert.True(await client.IsUpdateAvailableAsync(new Version(3, 0), this.updateUri));
            }
            using (var client = new WebUpdateClient(new NetworkCredential("operator", "wrong")))
            {
                var ex = await Assert.ThrowsAsync<UpdateException>(() => client.IsUpdateAvailableAsync(new Version(3, 0), this.updateUri));
                Assert.Contains("login credentials", ex.Message);
            }
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await this.listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var response = context.Response;
                // The whole header string must match exactly, so a missing header also gets 401
                // with a Basic challenge.
                if (this.requiredAuthorization != null && context.Request.Headers["Authorization"] != this.requiredAuthorization)
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"updates\"");
                }
                else if (this.files.TryGetValue(context.Request.Url.AbsolutePath, out var body))
                {
                    // The length is set before the body is written.
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    response.StatusCode = 404;
                }
                // Every request is closed, including the 401 and 404 answers, so the client always
                // gets a response.
                response.Close();
            }
        }
    }
}
