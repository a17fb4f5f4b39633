using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace LanleDor.IO
{
    public static class FileHelper
    {
        /// <summary>
        /// The path of the program's executable. Where the runtime names no entry assembly (a host
        /// such as mono-service), the path of this library, which sits beside the executable.
        /// </summary>
        public static string ExePath
        {
            get { return (Assembly.GetEntryAssembly() ?? typeof(FileHelper).Assembly).Location; }
        }

        /// <summary>
        /// Gives a path on a mapped network drive as its UNC path (Z:\Archive becomes
        /// \\server\share\Archive); any other path comes back unchanged.
        /// </summary>
        public static string MapUNCPath(string path)
        {
            if (path.Length < 2 || path[1] != ':')
            {
                return path;
            }

            var remoteName = new StringBuilder(260);
            int length = remoteName.Capacity;
            if (WNetGetConnection(path.Substring(0, 2), remoteName, ref length) != 0)
            {
                return path;
            }

            return remoteName.ToString().TrimEnd('\\') + path.Substring(2);
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);
    }
}
