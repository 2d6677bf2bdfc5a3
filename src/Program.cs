using System;
using System.IO;
using System.Management.Automation;
using Microsoft.Win32;

namespace TestPpkg
{
    class Program
    {
        // Get current OS type
        static string ReleaseID = null;
        static string fileName = null;
        static void Main(string[] args)
        {
            ReleaseID = GetOS();

            // fileName must be set before Install or Uninstall runs, since both read it.
            fileName = GetFileName(ReleaseID);

            //Install by default
            if (args.Length == 0)
            {
                Install();
            }

            //Uninstall only if "-u" or "-U" specified 
            else if (args[0] == "-u" || args[0] == "-U")
            {
                Uninstall();
            }
            else
            {
                // Any argument other than -u or -U falls back to installing.
                Install();
            }
        }

        /// <summary>
        /// Find OS version
        /// </summary>
        static string GetOS()
        {
            string ReleaseID = null;
            string keyPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            RegistryKey key = Registry.LocalMachine;
            RegistryKey versionKey = key.OpenSubKey(keyPath);

            if (versionKey != null)
            {
                // A missing key or value leaves ReleaseID null, which maps to "other".
                ReleaseID = (string)versionKey.GetValue("ReleaseId");
            }
            if (ReleaseID == "1703") return "RS2";
            else if (ReleaseID == "1709") return "RS3";
            else return "other";
        }

        /// <summary>
        /// Install ppkg
        /// </summary>
        static void Install()
        {
            //current directory path
            string curDir = System.Environment.CurrentDirectory;

            // GetFiles returns paths like ".\RS3\x.ppkg", so this yields "C:\work\.\RS3\x.ppkg".
            curDir = Path.Combine(curDir, fileName);

            using (PowerShell PowerShellInstance = PowerShell.Create())
            {
                // Install the ppkg
                PowerShellInstance.AddCommand("Add-ProvisioningPackage").AddParameter("Path", curDir);
                // Invoke execute
                var PSOutput = PowerShellInstance.Invoke();
                // Display the results
                foreach (var item in PSOutput)
                {
                    // Null pipeline results are skipped before BaseObject is read.
                    if (item != null)
                    {
                        Console.WriteLine(item.BaseObject.ToString());
                    }

                }
                // Non-terminating cmdlet errors land in the error stream, not the output.
                foreach (var error in PowerShellInstance.Streams.Error)
                {
                    Console.Error.WriteLine(error.ToString());
                }
            }
        }

        /// <summary>
        /// Uninstall ppkg
        /// </summary>
        static void Uninstall()
        {
            // create PowerShell instance
            using (PowerShell PowerShellInstance = PowerShell.Create())
            {

                // ".\RS3\x.ppkg" splits into ".", "RS3", "x.ppkg", so the last part is the bare package
                // file name ("" when no package was found).
                string[] fileNames = fileName.Split(Path.DirectorySeparatorChar);
                // Removal targets the copy in the system provisioning folder, not the package
                // beside the tool.
                string path = @"C:\ProgramData\microsoft\provisioning\" + fileNames[fileNames.Length - 1];
                // Uninstall the ppkg
                PowerShellInstance.AddCommand("Remove-ProvisioningPackage").AddParameter("Path", path);
                // Invoke execute
                var PSOutput = PowerShellInstance.Invoke();
                // Display the results
                foreach (var item in PSOutput)
                {
                    if (item != null)
                    {
                        Console.WriteLine(item.BaseObject.ToString());
                    }

                }
                // Non-terminating cmdlet errors land in the error stream, not the output.
                foreach (var error in PowerShellInstance.Streams.Error)
                {
                    Console.Error.WriteLine(error.ToString());
                }
            }

        }

        /// <summary>
        /// Returns the first file GetFiles lists in the release folder, or "" for "other" or an
        /// empty folder.
        /// </summary>
        static string GetFileName(string ReleaseID)
        {
            if (ReleaseID == "RS3")
            {
                // The relative path resolves against the current directory, the same base Install
                // uses.
                string[] ppkgFiles = Directory.GetFiles(Path.Combine(".", "RS3"));
                foreach (string ppkgFile in ppkgFiles)
                {
                    return ppkgFile;
                }
            }
            else if (ReleaseID == "RS2")
            {
                string[] ppkgFiles = Directory.GetFiles(Path.Combine(".", "RS2"));
                foreach (string ppkgFile in ppkgFiles)
                {
                    return ppkgFile;
                }
            }
            return "";
        }
    }
}
