/*
 * Drives a serial port through native Kernel32 calls with fixed settings and line-oriented,
 * blocking I/O. The constructor validates the name and converts it to a device path. Open creates
 * the handle and applies configuration, timeouts and queue cleanup, and only after that do Read
 * and Write work; Close releases the handle, and a later Open can create a new one. Read and Write
 * move one character per native call, share a lock and an isBusy flag, and turn native error codes
 * into .NET exceptions. Read returns text up to and including a carriage return.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Text;
using LanleDor.Core.Interop;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

namespace LanleDor.IO.Ports
{
    /// <summary>
    /// Represents a COM port using the native COM functions.
    /// </summary>
    public sealed class ComPort
    {
        #region Fields
        /// <summary>
        /// Unanchored pattern, so IsMatch accepts any name containing COM followed by digits 1 to
        /// 9: "COM3" and "COM12" pass, "COM0" fails, and "xCOM3y" also passes.
        /// </summary>
        private const string ValidPortNameString = "(COM[1-9]+)";
        /// <summary>
        /// End-of-message marker for Read; Write does not append it.
        /// </summary>
        private const char Newline = '\r';
        /// <summary>
        /// Null until the first Open; after Close it stays assigned but closed, which Open detects
        /// so that it creates a new one.
        /// </summary>
        private SafeFileHandle handle;
        private readonly object Synchronizer = new object();
        /// <summary>
        /// Set while a Read or Write is in progress; a second call that sees it set fails at once
        /// instead of waiting on Synchronizer.
        /// </summary>
        private bool isBusy;
        private bool isOpen;
        private string name;
        #endregion
        #region Construction
        public ComPort(string name)
        {
            if (IsValidName(name))
            {
                // Prefixes the \\.\ device namespace so CreateFile can open the port by path; Name
                // returns this prefixed form, e.g. \\.\COM3 for COM3.
                this.name = "\\\\.\\" + name;
                Trace.WriteLine(string.Format("Created receiver on COM port '{0}'", name));
            }
            else
            {
                throw new ArgumentException(string.Format("The port name {0} is not a valid COM port name.", name));
            }
        }
        #endregion
        #region Methods
        public void Open()
        {
            // Does nothing when a usable handle already exists, so repeated Open calls keep the
            // current handle and settings.
            if (handle == null || handle.IsInvalid || handle.IsClosed)
            {
                //
                // Open the serial port. This opens the port in synchronous mode since we 
                // are going to do blocking reads - - we use 0 for port sharing since we 
                // are going to explicitly open this port.
                //
                handle = Kernel32.CreateFile(name, 0xC0000000u, 0u,
                     IntPtr.Zero, 3u, 128u, IntPtr.Zero);
            
                if (!handle.IsInvalid)
                {
                    //
                    // Build the serial port settings.
                    //
                    Dcb dcb = CreateDcb();
                    CommTimeouts timeouts = CreateCommTimeouts();
                    // Runs only after the handle is known to be valid, since it issues native
                    // calls against it.
                    Clean();

                    if (Kernel32.SetCommState(handle, ref dcb))
                    {
                        if (Kernel32.SetCommTimeouts(handle, ref timeouts))
                        {
                            // isOpen turns true only when both configuration steps succeed; Read
                            // and Write check it.
                            isOpen = true;
                            Trace.WriteLine("Successfully opened port.");
                        }
                        else
                        {
                            // The exception, with its error code, is built before handle.Close so
                            // that the reported code belongs to the failed call and not to the
                            // close.
                            IOException exception = new IOException(string.Format("Unable to set serial port timeouts. Code {0}.",
                                Marshal.GetLastWin32Error().ToString()));
                            handle.Close();
                            throw exception;
                        }
                    }
                    else
                    {
                        IOException exception = new IOException(string.Format("Unable to set serial port configuration. Code {0}.",
                            Marshal.GetLastWin32Error().ToString()));
                        handle.Close();
                        throw exception;
                    }
                }
                else
                {
                    throw new IOException(string.Format("Unable to open the serial port. Code {0}.",
                        Marshal.GetLastWin32Error().ToString()));
                }
            }
        }

        public void Close()
        {
            try
            {
                if (handle != null)
                {
                    handle.Close();
                    handle.Dispose();
                    Trace.WriteLine("Closed port.");
                }
            }
            finally
            {
                // Runs even if releasing the handle throws, so IsOpen is false after any Close.
                isOpen = false;
            }
        }

        public string Read()
        {
            //
            // Create local variables to perform the read.
            int readBytes = 0;
            int totalReadBytes = 0;
            bool newLineFound = false;
            char readChar = '\0';
            StringBuilder sb = new StringBuilder();

            //
            // Make sure that the serial port is open.
            //
            if (isOpen)
            {
                //
                // Make sure that no other reads or writes are occuring on this serial port.
                //
                if (!isBusy)
                {
                    // The lock serializes Read and Write on this instance; isBusy is set inside it
                    // and cleared in finally, so an exception thrown from the loop still frees the
                    // port.
                    lock (Synchronizer)
                    {
                        isBusy = true;
                        try
                        {
                            while (!newLineFound)
                            {
                                // Reset before each call because a timed-out read succeeds without
                                // filling the character; the leftover '\0' is what the timeout
                                // check below relies on.
                                readChar = '\0';
                                if (Kernel32.ReadFile(handle, ref readChar, 1, ref readBytes, 0))
                                {
                                    Trace.Write(string.Format("Received '{0}'", readChar));
                                    //
                                    // Check for a time out. If a time out occured, the read fails.
                                    if (readChar == 0)
                                    {
                                        // A received NUL character also ends here, since it cannot
                                        // be told apart from a timeout; no partial text is
                                        // returned.
                                        throw new TimeoutException("The read operation has timed out.");
                                    }
                                    //
                                    // Check for the end of message character.
                                    //
                                    else if (readChar == Newline)
                                    {
                                        // The carriage return is kept in the result: a device
                                        // sending O, K and \r yields "OK\r".
                                        sb.Append(readChar);
                                        newLineFound = true;
                                        Trace.WriteLine(string.Empty);
                                        Trace.WriteLine(string.Format("Finished receiving string '{0}'", sb));
                                    }
                                    else
                                    {
                                        totalReadBytes++;
                                        sb.Append(readChar);
                                    }
                                }
                                else
                                {
                                    //
                                    // An error occured reading the buffer. We have to figure out what
                                    // has happened and then act accordingly.
                                    //
                                    int errorCode = Marshal.GetLastWin32Error();
                                    // Maps the last native error: 5 to access denied, 22 to an
                                    // unrecognized command, 995 to an aborted operation; any other
                                    // code becomes an IOException carrying the number.
                                    switch (errorCode)
                                    {
                                        case 5:
                                            throw new AccessViolationException("Access to the port is denied.");
                                        case 22:
                                            throw new ArgumentException("The device does not recognize the command.");
                                        case 995:
                                            throw new OperationCanceledException("The read operation was aborted.");
                                        default:
                                            throw new IOException("Unknown I/O error " + errorCode);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            isBusy = false;
                        }
                    }

                    //
                    // Group the characters read together.
                    //
                    return sb.ToString();
                }
                
                throw new InvalidOperationException("The serial port cannot be read while it is busy.");
            }
            
            throw new InvalidOperationException("The serial port is not open.");
        }

        public void Write(string value)
        {
            //
            // Create local variables to perform the write.
            //
            int writtenBytes = 0;
            // A null value throws here, before the open and busy checks; an empty string writes
            // nothing and returns.
            char[] buffer = value.ToCharArray();

            //
            // Make sure that the serial port is open.
            //
            if (isOpen)
            {
                //
                // Make sure that no other operation is being performed.
                //
                if (!isBusy)
                {
                    lock (Synchronizer)
                    {
                        isBusy = true;

                        try
                        {
                            for (int n = 0; n < buffer.Length; n++)
                            {
                                // Sends one character per native call; the loop stops at the first
                                // failed call, and the characters before it have already been
                                // sent.
                                if (Kernel32.WriteFile(handle, ref buffer[n], 1, ref writtenBytes, 0))
                                {
                                    //
                                    // Loop is continued automatically.
                                }
                                else
                                {
                                    //
                                    // An error occured writing the buffer. We have to figure out what
                                    // has happened and then act accordingly.
                                    //
                                    int errorCode = Marshal.GetLastWin32Error();
                                    // Same error mapping as Read.
                                    switch (errorCode)
                                    {
                                        case 5:
                                            throw new AccessViolationException("Access to the port is denied.");
                                        case 22:
                                            throw new ArgumentException("The device does not recognize the command.");
                                        case 995:
                                            throw new OperationCanceledException("The read operation was aborted.");
                                        default:
                                            throw new IOException("Unknown I/O error " + errorCode);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            isBusy = false;
                        }
                    }
                }
                else
                {
                    throw new InvalidOperationException("The serial port cannot be read while it is busy.");
                }                
            }
            else
            {
                throw new InvalidOperationException("The serial port is not open.");
            }
        }
        #endregion
        #region Helpers
        public static bool IsValidName(string name)
        {
            // Null or empty is rejected before the regex; see ValidPortNameString for what
            // matches.
            if (String.IsNullOrEmpty(name))
            {
                return false;
            }

            return System.Text.RegularExpressions.Regex.IsMatch(name, ValidPortNameString);
        }

        public static string[] GetPortNames()
        {
            // Returns names such as COM3 without the device prefix, in the form the constructor
            // accepts.
            return SerialPort.GetPortNames();
        }
        
        private Dcb CreateDcb()
        {
            Dcb dcb = new Dcb();

                // The native call requires the structure's own marshaled size in this field.
                dcb.DCBlength = (uint)Marshal.SizeOf(typeof(Dcb));
                // The port runs at 9600 baud with 8-bit bytes; these values are fixed, and no
                // member lets a caller change them.
                dcb.BaudRate = 9600u;
                dcb.fBitField = 0x1011u;
                dcb.wReserved = 0;
                dcb.XonLim = 4096;
                dcb.XoffLim = 1024;
                dcb.ByteSize = 8;
                dcb.Parity = 0;
                dcb.StopBits = 0;
                dcb.XoffChar = '\0';
                dcb.XonChar = '\0';
                dcb.ErrorChar = '\0';
                dcb.EofChar = '\0';
                dcb.EvtChar = '\0';
                dcb.wReserved1 = 0;

            return dcb;
        }

        private CommTimeouts CreateCommTimeouts()
        {
            CommTimeouts commTimeouts = new CommTimeouts();

                commTimeouts.ReadIntervalTimeout = 0;
                // 0x2710 is 10000 milliseconds, used for both read and write. With the multipliers
                // at zero, the total timeout is this constant alone, whatever the number of bytes
                // requested, and a read that waits that long returns with nothing read.
                commTimeouts.ReadTotalTimeoutConstant = 0x2710;
                commTimeouts.ReadTotalTimeoutMultiplier = 0;
                commTimeouts.WriteTotalTimeoutConstant = 0x2710;
                commTimeouts.WriteTotalTimeoutMultiplier = 0;

            return commTimeouts;
        }

        private void Clean()
        {
            uint errors = 0;

            // Clears any pending error state and sets the driver queues to 0x2000 (8192) bytes in
            // and 0x800 (2048) bytes out before the queues are purged.
            Kernel32.ClearCommError(handle, ref errors, IntPtr.Zero);
            Kernel32.SetupComm(handle, 0x2000, 0x800);
            Kernel32.PurgeComm(handle, 0x1 | 0x4 | 0x2 | 0x8);
            // A mask of zero requests no comm event notifications; reads rely only on ReadFile and
            // its timeouts.
            Kernel32.SetCommMask(handle, 0);
        }
        #endregion
        #region Properties
        public bool IsOpen
        {
            get { return isOpen; }
        }

        public bool IsBusy
        {
            // Reflects the flag that Read and Write set while they hold the lock.
            get { return isBusy; }
        }

        public string Name
        {
            get { return name; }
        }
        #endregion
    }
}
