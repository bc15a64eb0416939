using System;

namespace Utils.Tests
{
    /// <summary>
    /// Stands for the agent program: running it once in the test domain makes this assembly the
    /// entry assembly that the library reads its folder and version from.
    /// </summary>
    static class Agent
    {
        static readonly Lazy<bool> _started = new Lazy<bool>(() => AppDomain.CurrentDomain.ExecuteAssembly(typeof(Agent).Assembly.Location) == 0);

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
