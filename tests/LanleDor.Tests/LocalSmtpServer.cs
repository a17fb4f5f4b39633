using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LanleDor.Tests
{
    /// <summary>
    /// Debian's aiosmtpd on 127.0.0.1 and a free port, printing each mail it receives; or another
    /// Debian Python server (pyftpdlib) started the same way.
    /// </summary>
    public sealed class LocalSmtpServer : IDisposable
    {
        private readonly Process server;
        private readonly StringBuilder output = new StringBuilder();

        public LocalSmtpServer() : this("-m aiosmtpd -n -l 127.0.0.1:{0}")
        {
        }

        /// <summary>
        /// Python's arguments, with {0} for the port.
        /// </summary>
        public LocalSmtpServer(string arguments)
        {
            Port = FreeTcpPort();
            var start = new ProcessStartInfo(File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3",
                string.Format(arguments, Port))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            start.EnvironmentVariables["PYTHONUNBUFFERED"] = "1";
            server = Process.Start(start);
            server.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            server.BeginOutputReadLine();

            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port)) return;
                }
                catch (SocketException) when (i < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public int Port { get; private set; }

        /// <summary>
        /// What the server printed so far: each mail's headers and body, ended by "END MESSAGE".
        /// </summary>
        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        public static int FreeTcpPort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit(5000);
            server.Dispose();
        }
    }
}
