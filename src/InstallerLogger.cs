/*
 * Appends timestamped Info and Error lines to one log file, reached through the lazily created
 * Instance. The file sits in a fixed folder under the system drive's root, and its name carries
 * the time the instance was created, so each new instance starts a new file.
 */
using System;
using System.Text;
using System.IO;

namespace Utils
{
    public class InstallerLogger
    {
        const string LogDirectoryPath = "Intel\\Logs\\PETS\\";
        private static readonly object mutex = new object();

        static InstallerLogger instance;
        private string _installerLogFilePath;

        /// <summary>
        /// Creates the log folder if it is missing; no file is written until the first message
        /// arrives.
        /// </summary>
        InstallerLogger()
        {
            var installerLogsDir = Path.Combine((Path.GetPathRoot(Environment.SystemDirectory)), LogDirectoryPath);
            Directory.CreateDirectory(installerLogsDir);
            var logFileName = string.Format("PETSInstallerLog{0}.log", DateTime.Now.ToString("MM_dd_yyyy_hh_mm_ss"));
            _installerLogFilePath = Path.Combine(installerLogsDir, logFileName);
        }

        public static InstallerLogger Instance
        {
            get
            {
                // The lock guards only creation, so only one instance is ever built.
                lock (mutex)
                {
                    if (instance == null)
                        instance = new InstallerLogger();

                    return instance;
                }
            }
        }

        public void Error(Exception ex)
        {
            // A null exception produces an Error line with an empty message.
            Error(ex?.ToString());
        }
        
        public void Error(string message)
        {
            var builder = new StringBuilder();
            builder.Append(GetTimeStampStr());
            builder.Append("    Error: ");
            builder.AppendLine(message);

            // Each message opens the file, appends to it and closes it again.
            File.AppendAllText(_installerLogFilePath, builder.ToString());
        }

        public void Info(string message)
        {
            var builder = new StringBuilder();
            builder.Append(GetTimeStampStr());
            builder.Append("    Info: ");
            builder.AppendLine(message);

            File.AppendAllText(_installerLogFilePath, builder.ToString());
        }

        string GetTimeStampStr()
        {
            return DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");
        }
    }
}
