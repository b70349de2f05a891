using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

// The program's helpers and the TCCP stand-in are process-wide, and so are TEMP and the
// stand-in's phone folder: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelroRen.Tests
{
    /// <summary>
    /// A temp folder of the test's own, given to the program as TEMP and as its desktop (which it
    /// writes to) and to the TCCP stand-in as its phone folder.
    /// </summary>
    sealed class TestFolder : IDisposable
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "velroren-tests-" + Guid.NewGuid().ToString("N"));
        public string Phone { get; }

        public TestFolder()
        {
            Phone = Dir("phone");
            Environment.SetEnvironmentVariable("TEMP", Dir("temp"));
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Root);
            Environment.SetEnvironmentVariable("TCCP_PHONE_DIR", Phone);
        }

        public string Dir(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Root, name)).FullName;
        }

        public string Write(string name, string text)
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
