/*
 * Reads a file's version string and copies a file into a directory under the file's own name.
 */
using System.Diagnostics;
using System.IO;

namespace Utils
{
    public static class FileSystemUtils
    {

        /// <summary>
        /// Prefers ProductVersion, falls back to FileVersion, and returns an empty string when the
        /// file is missing or both values are empty.
        /// </summary>
        public static string GetFileVersion(string fullFilePath)
        {
            if (File.Exists(fullFilePath))
            {
                //Get version
                FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(fullFilePath);

                if (!string.IsNullOrEmpty(fileVersion.ProductVersion))
                    return fileVersion.ProductVersion;
                else if (!string.IsNullOrEmpty(fileVersion.FileVersion))
                    return fileVersion.FileVersion;
            }

            return string.Empty;
        }
        public static void CopyFile(string filePath, string toPath, bool overwrit)
        {
            FileInfo TheFile = new FileInfo(filePath);

            toPath = Path.Combine(toPath, TheFile.Name);

            // When overwriting, an existing target is deleted first; without overwrite, CopyTo
            // throws if the target already exists.
            if (overwrit == true)
                if (File.Exists(toPath))
                    File.Delete(toPath);
            TheFile.CopyTo(toPath, overwrit);
        }
    }
}
