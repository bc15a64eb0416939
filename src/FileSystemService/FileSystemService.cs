/*
 * Implements a WCF service that lets a remote caller read files from, write files to, and create
 * or delete directories on the machine hosting it. Every incoming path goes through
 * AppConfig.GetAbsolutePath, so dot-relative paths land under the service's base directory and
 * blank paths throw. GetFileFromSUT returns an open read stream inside RemoteFileInformation
 * instead of reading the file. CopyFileToSUT drains the caller's stream into a new file.
 * IncludeExceptionDetailInFaults sends server-side exception details back to the client in the
 * faults.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.ServiceModel;
using Utils.Configuration;

namespace Utils.FileSystemService
{
    [MessageContract]
    public class DownloadRequest
    {
        [MessageBodyMember]
        public string FileName;
    }

    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class FileSystemService : IFileSystemService
    {
        public RemoteFileInformation GetFileFromSUT(DownloadRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            RemoteFileInformation result = new RemoteFileInformation();

            try
            {
                // A dot-relative name resolves under the service's base directory, and an empty
                // name throws before any file access.
                string filePath = AppConfig.GetAbsolutePath(request.FileName);

                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException("File not found", filePath);
                }
                // WCF sends the stream after this returns and closes it then.
                FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                {
                    result.FileName = Path.GetFileName(filePath);
                    result.Length = stream.Length;
                    result.FileByteStream = stream;
                }

                return result;
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        public void CreateDirectoryOnSUT(string directoryPathOnAgent)
        {
            directoryPathOnAgent = AppConfig.GetAbsolutePath(directoryPathOnAgent);
            if (!Directory.Exists(directoryPathOnAgent))
            {
                Directory.CreateDirectory(directoryPathOnAgent);
            }
        }

        public void DeleteDirectoryFromSUT(string directoryPathOnAgent, bool force)
        {
            directoryPathOnAgent = AppConfig.GetAbsolutePath(directoryPathOnAgent);
            if (!Directory.Exists(directoryPathOnAgent))
            {
                throw new Exception($"You requested to delete a directory that is not exists on SUT {directoryPathOnAgent}");
            }
            // A non-empty directory is deleted only when force is true, and Directory.Delete then
            // removes its contents recursively.
            if (Directory.EnumerateFileSystemEntries(directoryPathOnAgent).Any() && !force)
            {
                throw new Exception($"Unable to delete a non-empty directory {directoryPathOnAgent}. You can force the deletion by passing true to the force parameter");
            }
            if (Directory.Exists(directoryPathOnAgent))
            {
                Directory.Delete(directoryPathOnAgent, force);
            }
        }

        public void CopyFileToSUT(RemoteFileInformation request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            Stream sourceStream = request.FileByteStream;
            // Overwrites the request's FileName with the resolved absolute path, which also serves
            // as the destination file.
            request.FileName = AppConfig.GetAbsolutePath(request.FileName);
            string directory = Path.GetDirectoryName(request.FileName);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            string destinationFileName = request.FileName;

            // FileMode.Create replaces an existing file, and FileShare.None keeps other openers
            // out while the file is written.
            using (FileStream fileStream = new FileStream(destinationFileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                // On Windows NT, the new file's current access rules are read and written back
                // onto it.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    File.SetAccessControl(destinationFileName,
                                          new FileSecurity(destinationFileName, AccessControlSections.Access));
                int bytesRead;

                byte[] buffer = new byte[65000];
                // Copies in 65000-byte chunks until Read returns 0, so a source of any length is
                // streamed without being loaded whole.
                while ((bytesRead = sourceStream.Read(buffer, 0, 65000)) > 0)
                {
                    fileStream.Write(buffer, 0, bytesRead);
                }
                fileStream.Close();
                // The caller's source stream is closed here once it has been drained.
                sourceStream.Close();
            }
        }
    }
}
