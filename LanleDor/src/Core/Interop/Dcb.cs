/*
 * Mirrors the native Win32 DCB serial-settings record field for field so it can be passed by
 * reference to SetCommState; sequential layout keeps the native field order.
 */
using System;
using System.Runtime.InteropServices;

namespace LanleDor.Core.Interop
{
    /// <summary>
    /// The Win32 DCB structure that describes a serial port's settings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential), CLSCompliant(false)]
    public struct Dcb
    {
        /// <summary>
        /// Win32 expects this to hold the structure's size in bytes before the call.
        /// </summary>
        public uint DCBlength;
        public uint BaudRate;
        public uint fBitField;
        public ushort wReserved;
        public ushort XonLim;
        public ushort XoffLim;
        public byte ByteSize;
        public byte Parity;
        public byte StopBits;
        /// <summary>
        /// A C# char is two bytes, so U1 marshals each of these as the single byte the native
        /// layout holds.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public char XonChar;
        [MarshalAs(UnmanagedType.U1)]
        public char XoffChar;
        [MarshalAs(UnmanagedType.U1)]
        public char ErrorChar;
        [MarshalAs(UnmanagedType.U1)]
        public char EofChar;
        [MarshalAs(UnmanagedType.U1)]
        public char EvtChar;
        public ushort wReserved1;
    }
}
