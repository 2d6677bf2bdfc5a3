// Stand-in for the Windows registry off Windows: the folder that REGISTRY_ROOT names holds
// HKEY_LOCAL_MACHINE; each key is a subfolder and each string value a text file.
using System;
using System.IO;

namespace Microsoft.Win32
{
    public static class Registry
    {
        public static readonly RegistryKey LocalMachine = new RegistryKey("HKEY_LOCAL_MACHINE");
    }

    public class RegistryKey
    {
        private readonly string path;

        internal RegistryKey(string path)
        {
            this.path = path;
        }

        private string SubPath(string name)
        {
            return Path.Combine(path, Path.Combine(name.Split('\\')));
        }

        private static string FullPath(string subPath)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("REGISTRY_ROOT") ?? "", subPath);
        }

        public RegistryKey OpenSubKey(string name)
        {
            string subPath = SubPath(name);
            return Directory.Exists(FullPath(subPath)) ? new RegistryKey(subPath) : null;
        }

        public object GetValue(string name)
        {
            string file = FullPath(SubPath(name));
            return File.Exists(file) ? File.ReadAllText(file).TrimEnd('\r', '\n') : null;
        }
    }
}
