/*
 * Extracts ZIP archives entry by entry while keeping each entry inside the target folder. Small
 * helpers create an empty archive file, add a file to an open archive and run the framework's
 * whole-archive extraction. Per-entry I/O failures are logged and skipped, so one bad entry does
 * not stop the rest.
 */
using System;
using System.IO;
using System.IO.Compression;


namespace Utils
{
    ///<summary>
    ///Helper class used to operate on ZIP archive
    ///</summary> 
    public static class ZipArchiveUtils
    {
        public static void ImprovedExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName, bool overwrite)
        {
            using (ZipArchive archive = ZipFile.OpenRead(sourceArchiveFileName))
            {
                foreach (var file in archive.Entries)
                {
                    ImprovedExtractToFile(file, destinationDirectoryName, overwrite);
                }
            }
        }
        public static void ImprovedExtractToFile(ZipArchiveEntry file, string destinationPath, bool overwrite)
        {
            if (file == null)
                throw new ArgumentNullException("file");
            try
            {
                // Throws IOException for an entry that resolves outside the destination; the catch
                // below logs it and the entry is skipped.
                var path = GetPathInsideDirectory(destinationPath, file.FullName);
                // A folder entry ("sub/") has no name of its own and is a folder.
                if (file.Name.Length == 0)
                {
                    Directory.CreateDirectory(path);
                    return;
                }
                // Creates the parent folders of nested entries such as a/b/c.txt, which need not
                // have folder entries of their own.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // With overwrite false, an existing file makes this throw IOException, which is
                // logged, and the file is left as it is.
                ZipFileExtensions.ExtractToFile(file, path, overwrite);
            }
            catch (System.IO.IOException exc)
            {
                InstallerLogger.Instance.Error(exc);
            }
        }

        private static string GetPathInsideDirectory(string destinationPath, string entryName)
        {
            // An empty destination means the current directory. Example: base C:\out\ and entry
            // ../x.txt resolve to C:\x.txt, which fails the prefix test. Adding the separator
            // first keeps C:\outside from passing as inside C:\out.
            string baseDirectory = Path.GetFullPath(destinationPath.Length == 0 ? "." : destinationPath);
            if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                baseDirectory += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(baseDirectory, entryName));
            if (!fullPath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
                throw new IOException(string.Format("Archive entry {0} is outside the destination directory", entryName));
            return fullPath;
        }

        public static void CreateEmptyArchive(string zipFilePath)
        {
            // An existing file is left untouched; otherwise a zero-length file is created.
            if (File.Exists(zipFilePath))
                return;
            using (FileStream fs = new FileStream(zipFilePath, FileMode.CreateNew))
            {

            }
        }

        public static void AddFileToArchive(FileInfo fi, ZipArchive archive, string destinationInArchive, CompressionLevel compressionLevel = CompressionLevel.NoCompression)
        {
            if (fi == null)
                throw new ArgumentNullException("fi");

            // The archive must be open for writing; destinationInArchive becomes the entry name.
            archive.CreateEntryFromFile(fi.FullName, destinationInArchive, compressionLevel);
        }

        public static void ExtractArchive(string zipFile, string extractToDirectory)
        {

            if (!File.Exists(zipFile))
            {
                throw new ArgumentException(string.Format("Archive file not found {0}", zipFile));
            }
            // Unlike ImprovedExtractToDirectory, no per-entry handling happens here, so the first
            // exception from the framework call reaches the caller.
            ZipFile.ExtractToDirectory(zipFile, extractToDirectory);
        }
    }
}
