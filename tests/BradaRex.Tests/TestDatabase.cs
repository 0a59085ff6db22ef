using System;
using System.IO;
using Xunit;

// The tests share one process-wide setting, the database folder, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BradaRex.Tests
{
    /// <summary>
    /// Points the user's ApplicationData folder (XDG_CONFIG_HOME on Linux) at a new temporary
    /// folder, so that the next database context starts an empty database and the user's data is
    /// never touched.
    /// </summary>
    public static class TestDatabase
    {
        public static string Fresh()
        {
            var folder = Path.Combine(Path.GetTempPath(), "bradarex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            return folder;
        }
    }
}
