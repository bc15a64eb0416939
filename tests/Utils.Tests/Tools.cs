using System;
using System.IO;

namespace Utils.Tests
{
    /// <summary>
    /// The tool stand-ins of stubs/tools, copied beside the tests.
    /// </summary>
    static class Tools
    {
        public static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tools");

        /// <summary>Puts the stand-ins first on PATH, as the Windows tools are on a SUT.</summary>
        public static void OnPath()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            if (!path.StartsWith(Folder))
            {
                Environment.SetEnvironmentVariable("PATH", Folder + Path.PathSeparator + path);
            }
        }
    }
}
