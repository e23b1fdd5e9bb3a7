using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gamey.Tests
{
    /// <summary>
    /// Points ApplicationData ($XDG_CONFIG_HOME on Linux) at a new temporary folder before Env is
    /// first used, and finds the MAME stand-in. Tests share Env, so they run one after the other.
    /// </summary>
    static class TestFolders
    {
        public static string MameStandIn { get; private set; }

        [ModuleInitializer]
        internal static void Initialize()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("gamey").FullName);

            var directory = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(directory.FullName, "stubs", "mame")))
            {
                directory = directory.Parent;
            }
            MameStandIn = Path.Combine(directory.FullName, "stubs", "mame");
        }
    }
}
