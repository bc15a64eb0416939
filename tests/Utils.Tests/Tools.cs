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

        /// <summary>Copies a stand-in into a folder where the code looks for the tool.</summary>
        public static string Install(string tool, string folder, string asName = null)
        {
            Directory.CreateDirectory(folder);
            string target = Path.Combine(folder, asName ?? tool);
            File.Copy(Path.Combine(Folder, tool), target, true);
            MakeExecutable(target);
            return target;
        }

        public static void MakeExecutable(string file)
        {
            System.Diagnostics.Process.Start("chmod", "+x \"" + file + "\"").WaitForExit();
        }

        /// <summary>
        /// Mono starts a tool given by a relative Windows path (".\\A\\B/tool.exe") only from a
        /// folder of that very name in the working folder: a link of that name to the real folder.
        /// </summary>
        public static void LinkWindowsRelativeFolder(string windowsName, string realFolder)
        {
            Environment.SetEnvironmentVariable("LINK_NAME", windowsName);
            Environment.SetEnvironmentVariable("LINK_TARGET", realFolder);
            System.Diagnostics.Process.Start("sh", "-c 'ln -sfn \"$LINK_TARGET\" \"$LINK_NAME\"'").WaitForExit();
        }

        /// <summary>A new empty folder under the temp folder.</summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "utils-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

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
