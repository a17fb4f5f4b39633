/*
 * Holds five unsigned timeout values whose sequential layout keeps declaration order for native
 * interop, and renders them as a labelled text block.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace LanleDor.Core.Interop
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto), CLSCompliant(false)]
    public struct CommTimeouts
    {
        public uint ReadIntervalTimeout;
        public uint ReadTotalTimeoutConstant;
        public uint ReadTotalTimeoutMultiplier;
        public uint WriteTotalTimeoutConstant;
        public uint WriteTotalTimeoutMultiplier;

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendLine(" --- COMMTIMEOUTS --- ");
            // GetFields without binding flags returns the public fields, but reflection does not
            // guarantee declaration order, so output lines may appear in any order.
            foreach (FieldInfo info in typeof(CommTimeouts).GetFields())
            {
                builder.AppendLine(info.Name + " = " + info.GetValue(this).ToString());
            }
            builder.AppendLine(" --- END COMMTIMEOUTS --- ");
            return builder.ToString();
        }
    }
}
