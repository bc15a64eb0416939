using System;
using System.IO;
using System.Reflection;

namespace Utils.Tests
{
    /// <summary>
    /// Stands for the agent program. Running it once in the test domain makes this assembly the
    /// entry assembly that the library reads its folder and version from, and gives the domain's
    /// base folder the closing separator that a program's domain has (the test host leaves it
    /// off, and the library appends relative paths to it).
    /// </summary>
    static class Agent
    {
        static readonly Lazy<bool> _started = new Lazy<bool>(() =>
        {
            AppDomain domain = AppDomain.CurrentDomain;
            if (!domain.BaseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(domain);
                setup.ApplicationBase += Path.DirectorySeparatorChar;
            }
            return domain.ExecuteAssembly(typeof(Agent).Assembly.Location) == 0;
        });

        public static void Start()
        {
            _ = _started.Value;
        }

        static int Main()
        {
            return 0;
        }
    }
}
