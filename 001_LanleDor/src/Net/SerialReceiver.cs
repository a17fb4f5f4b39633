using System;
using System.Threading;
using LanleDor.Diagnostics;
using LanleDor.IO.Ports;

namespace LanleDor.Net
{
    /// <summary>
    /// Receives data strings on a COM port (setting DataReceptionMethod.SerialPort).
    /// </summary>
    public class SerialReceiver : Receiver
    {
        private readonly ComPort port;
        private volatile bool isRunning;

        public SerialReceiver(string portName)
        {
            port = new ComPort(portName);
        }

        public override void Start()
        {
            port.Open();
            isRunning = true;
            new Thread(Run) { IsBackground = true }.Start();
        }

        public override void Stop()
        {
            isRunning = false;
            port.Close();
        }

        private void Run()
        {
            while (isRunning)
            {
                try
                {
                    OnStringReceived(port.Read());
                }
                catch (TimeoutException)
                {
                    // No string within the port's read timeout; wait for the next one.
                }
                catch (Exception ex)
                {
                    if (isRunning)
                    {
                        ErrorReporting.Report(ex);
                        Thread.Sleep(1000);
                    }
                }
            }
        }
    }
}
