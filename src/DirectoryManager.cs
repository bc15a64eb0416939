using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Permissions;
using System.Security;
using log4net;

namespace Utils
{
    /// <summary>
    /// Directory helpers for recursive copying and for spotting and replacing directories that are
    /// reparse points.
    /// </summary>
    public static class DirectoryManager
    {
        static readonly ILog _debugLog = log4net.LogManager.GetLogger(typeof(DirectoryManager));

        /// <summary>
        /// Copy a directory content with all sub-directories to another location 
        /// </summary>
        /// <param name="sourceDirName">source directory path</param>
        /// <param name="destDirName">destination directory path</param>
        /// <param name="copySubDirs">if true then all files will be copyed including all sub directories, if it's false then only the specific directory files will be copyed</param>
        /// <param name="overwrite">boolean variable for indication if the function can overwrite directory</param>
        /// <param name="searchPattern">search pattern for searching specific file, null -> it will copy all the files</param>
        public static void DirectoryCopy(String sourceDirName, String destDirName, Boolean copySubDirs, Boolean overwrite, String searchPattern = null, SearchOption searchOption = SearchOption.AllDirectories)
        {
            DirectoryInfo sourceDir = new DirectoryInfo(sourceDirName);
            // This is read before the existence check, so a missing source throws from
            // GetDirectories rather than the message below.
            DirectoryInfo[] dirs = sourceDir.GetDirectories();

            if (!sourceDir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            // If the destination directory doesn't exist, create it. 
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            FileInfo[] files = Array.Empty<FileInfo>();

            // With a pattern and AllDirectories, files from nested folders are all copied flat
            // into the destination root, and a repeated name either overwrites or throws depending
            // on overwrite.
            if (searchPattern != null)
            {
                files = sourceDir.GetFiles(searchPattern, searchOption);
            }
            else
            {
                files = sourceDir.GetFiles();
            }
            
            // Get the files in the directory and copy them to the new location.
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, overwrite);
            }

            // If copying subdirectories, copy them and their contents to new location. 
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    // Subfolders copy with the same pattern and search option.
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs, overwrite, searchPattern, searchOption);
                }
            }
        }

        // Check if directory has a symlink
        public static bool CheckSymlink(string directory)
        {
            if (Directory.Exists(directory))
            {
                var dirInfo = new DirectoryInfo(directory);
                if (dirInfo.Attributes.HasFlag(FileAttributes.ReparsePoint))
                {
                    _debugLog.ErrorFormat("Symlink detected for directory: {0}", directory);
                    return true;
                }
            }
            return false;
        }
        
        // Handle symlink
        public static void HandleSymlink(string directory)
        {
            // Deletes the directory and everything under it, then recreates it empty; any content
            // reached through the link is lost from this path.
            Directory.Delete(directory, recursive: true);
            Directory.CreateDirectory(directory); // Recreate the directory
            _debugLog.InfoFormat("Symlink handled for directory: {0}", directory);
        }

    }
}
