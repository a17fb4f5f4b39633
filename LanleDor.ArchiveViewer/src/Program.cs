/*
 * Starts the WPF application after installing an assembly-resolve handler that loads missing
 * dependencies from DLLs embedded as manifest resources in the executing assembly.
 */
using System.Linq;
using System.IO;
using System.Reflection;
using System;

namespace LanleDor.ArchiveViewer
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // The handler is registered before App.Main, so assemblies first needed during startup
            // can already be resolved.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            App.Main();
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs e)
        {
            return ResolveAssemblyFromResources(e.Name);
        }

        private static Assembly ResolveAssemblyFromResources(string assemblyNameString)
        {
            var assembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = new AssemblyName(assemblyNameString);
            // Only the simple name is used, so a request for "Foo, Culture=neutral" looks for
            // "Foo.dll" whatever version was asked for; the first resource name ending with that
            // string is loaded.
            string dllName = $"{assemblyName.Name}.dll";
            var names = assembly.GetManifestResourceNames().Where(s => s.EndsWith(dllName));
            if (names.Any())
            {
                string resourceName = names.First();

                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream == null)
                    {
                        return null;
                    }
                    var assemblyRawBytes = new byte[stream.Length];
                    try
                    {
                        stream.Read(assemblyRawBytes, 0, assemblyRawBytes.Length);

                        // The raw bytes are loaded directly; returning null, as on read or
                        // bad-image errors below, leaves the load failure to the runtime.
                        return Assembly.Load(assemblyRawBytes);
                    }
                    catch (System.IO.IOException)
                    {
                        return null;
                    }
                    catch (System.BadImageFormatException)
                    {
                        return null;
                    }
                }
            }

            return null;
        }
    }
}
