/*
 * Declares the kernel32 entry points used to open a serial port as a file, apply its settings,
 * timeouts and queue sizes, clear errors, purge queues, set the event mask, and read or write
 * bytes. Each declaration sets SetLastError, so after a false result the cause can be read with
 * Marshal.GetLastWin32Error straight after the call. CreateFile returns a SafeFileHandle, which
 * closes the native handle when it is disposed.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace LanleDor.Core.Interop
{
    /// <summary>
    /// The Win32 serial port calls that <see cref="LanleDor.IO.Ports.ComPort"/> makes.
    /// </summary>
    [CLSCompliant(false)]
    public static class Kernel32
    {
        /// <summary>
        /// CharSet.Auto binds to the wide-character CreateFileW on Unicode Windows.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode,
            IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetCommState(SafeFileHandle file, ref Dcb dcb);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetCommTimeouts(SafeFileHandle file, ref CommTimeouts timeouts);

        /// <summary>
        /// The ref char buffer is marshalled as a single byte.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool ReadFile(SafeFileHandle file, [MarshalAs(UnmanagedType.U1)] ref char buffer,
            int numberOfBytesToRead, ref int numberOfBytesRead, int overlapped);

        /// <summary>
        /// The ref char buffer is marshalled as a single byte, as in ReadFile.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool WriteFile(SafeFileHandle file, [MarshalAs(UnmanagedType.U1)] ref char buffer,
            int numberOfBytesToWrite, ref int numberOfBytesWritten, int overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool ClearCommError(SafeFileHandle file, ref uint errors, IntPtr status);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetupComm(SafeFileHandle file, uint inQueue, uint outQueue);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool PurgeComm(SafeFileHandle file, uint flags);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetCommMask(SafeFileHandle file, uint eventMask);
    }
}
