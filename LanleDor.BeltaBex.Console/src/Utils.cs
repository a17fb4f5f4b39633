/*
 * Reads the running assembly's file version from its file on disk and parses it into a Version.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace LanleDor.BeltaBex.Console
{
    static class Utils
    {
        public static Version GetVersion()
        {
            return new Version(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion);
        }
    }
}
