/*
 * Checks, through console output and the files left in the store folder, which provisioning
 * package the program installs or removes for a given Windows release ID. xUnit builds a new
 * instance per test, so each test gets its own temp folder and environment variables pointing the
 * registry root, package store and PowerShell module path into place. Run then sets ReleaseId,
 * captures output and calls Main.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace TestPpkg.Tests
{
    // Runs the program's own Main in a temp folder holding RS2/ and RS3/, against the stand-ins in stubs/.
    public class ProgramTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory().FullName;
        private readonly string store;

        public ProgramTests()
        {
            store = Path.Combine(dir, "store");
            Directory.CreateDirectory(Path.Combine(dir, "RS2"));
            Directory.CreateDirectory(Path.Combine(dir, "RS3"));
            File.WriteAllText(Path.Combine(dir, "RS2", "rs2.ppkg"), "rs2");
            File.WriteAllText(Path.Combine(dir, "RS3", "rs3.ppkg"), "rs3");
            Environment.SetEnvironmentVariable("REGISTRY_ROOT", Path.Combine(dir, "registry"));
            Environment.SetEnvironmentVariable("PROVISIONING_STORE", store);
            // Five "../" steps climb from the test output folder to the repository's stubs folder.
            Environment.SetEnvironmentVariable("PSModulePath",
                Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs")));
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            // Leaves the folder first, since Windows will not delete the process's current
            // directory.
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(dir, true);
        }

        private string Run(string releaseId, params string[] args)
        {
            string key = Path.Combine(dir, "registry", "HKEY_LOCAL_MACHINE", "SOFTWARE", "Microsoft", "Windows NT", "CurrentVersion");
            Directory.CreateDirectory(key);
            // The trailing newline is trimmed by RegistryKey.GetValue, so the program reads
            // exactly releaseId.
            File.WriteAllText(Path.Combine(key, "ReleaseId"), releaseId + "\n");
            var output = new StringWriter();
            Console.SetOut(output);
            // Main is private and static, hence the NonPublic | Static lookup; args goes inside an
            // object[] so it binds as the single string[] parameter.
            Assembly.Load("TestPpkg").GetType("TestPpkg.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            return output.ToString();
        }

        [Theory]
        [InlineData("1709", "rs3.ppkg")]
        [InlineData("1703", "rs2.ppkg")]
        public void InstallCopiesTheReleasePackageIntoTheStore(string releaseId, string package)
        {
            Assert.Contains(package, Run(releaseId));
            // The store must hold only that one package, not both.
            Assert.Equal(new[] { Path.Combine(store, package) }, Directory.GetFiles(store));
        }

        [Fact]
        public void UnknownArgumentInstalls()
        {
            Run("1709", "-x");
            Assert.True(File.Exists(Path.Combine(store, "rs3.ppkg")));
        }

        [Fact]
        public void UninstallRemovesTheInstalledPackage()
        {
            Run("1709");
            Assert.Contains("rs3.ppkg", Run("1709", "-u"));
            Assert.Empty(Directory.GetFiles(store));
        }

        [Fact]
        public void UninstallOnOtherReleaseRemovesNothing()
        {
            Run("1709");
            // Release 1607 maps to no package, so uninstall leaves rs3.ppkg.
            Run("1607", "-u");
            Assert.True(File.Exists(Path.Combine(store, "rs3.ppkg")));
        }

        [Fact]
        public void OtherReleaseInstallsNothing()
        {
            Run("1607");
            // Without a matching package the store folder is never created.
            Assert.False(Directory.Exists(store));
        }
    }
}
