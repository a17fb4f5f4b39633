/*
 * Reports the running program's product version, read through Windows Forms, and whether the
 * current Windows identity is in the built-in Administrators role.
 */
using System.Security.Principal;

namespace LanleDor.IO
{
    public static class Environment
    {
        /// <summary>
        /// The product version of the running program.
        /// </summary>
        public static string ProductVersion
        {
            get { return System.Windows.Forms.Application.ProductVersion; }
        }

        public static bool IsAdministrator()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
