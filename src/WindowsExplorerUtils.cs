/*
 * Opens a folder with the system shell after checking that it exists, throwing
 * DirectoryNotFoundException otherwise, and restores the process's current directory afterwards.
 */
using System.IO;

namespace Utils
{
    public static class WindowsExplorerUtils
    {
        public static void OpenWinExplorerFolder(string folder)
        {
            if (!Directory.Exists(folder))
                throw new DirectoryNotFoundException(folder + " doesn't exists");

            string oPath = System.IO.Directory.GetCurrentDirectory();
            System.Diagnostics.Process.Start(folder);
            System.IO.Directory.SetCurrentDirectory(oPath);
        }
    }
}
