using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Points Mono's HKLM at a folder of the tests' own, and sets or clears the product's
    /// InstallPath there.
    /// </summary>
    internal static class TestRegistry
    {
        internal const string InsightKey = @"SOFTWARE\Brarorio\Insight";

        static TestRegistry()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewFolder());
        }

        internal static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "insight-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Makes a new install folder and names it as InstallPath.</summary>
        internal static string SetInstallPath()
        {
            string folder = NewFolder();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(InsightKey))
            {
                key.SetValue("InstallPath", folder);
            }
            return folder;
        }
    }
}
