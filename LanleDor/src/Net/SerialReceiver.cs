/*
 * Reads strings from a ComPort on a background thread and passes each to OnStringReceived until
 * Stop is called. Start opens the port before the loop begins. Stop clears the running flag before
 * closing the port, so an exception raised because the port closed under a blocked Read is dropped
 * rather than reported. A background thread does not keep the process alive.
 */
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
            this.port = new ComPort(portName);
        }

        public override void Start()
        {
            this.port.Open();
            this.isRunning = true;
            new Thread(this.Run) { IsBackground = true }.Start();
        }

        public override void Stop()
        {
            this.isRunning = false;
            this.port.Close();
        }

        private void Run()
        {
            while (this.isRunning)
            {
                try
                {
                    this.OnStringReceived(this.port.Read());
                }
                catch (TimeoutException)
                {
                    // No string within the port's read timeout; wait for the next one.
                }
                catch (Exception ex)
                {
                    if (this.isRunning)
                    {
                        ErrorReporting.Report(ex);
                        // Pauses for one second so that a port which keeps failing is not retried
                        // in a tight loop.
                        Thread.Sleep(1000);
                    }
                }
            }
        }
    }
}
