/*
 * Reads a list of prerequisites from an XML file whose path comes from AppConfig. When a check URL
 * answers, it also fills in the download URL of the entry named BootableISOImage from an index
 * file on a fixed mirror. UpdatePrerequisiteFile writes an edited list back, but first saves the
 * current list once as an original copy, which GetOriginalDownloadList later returns. Separately,
 * ExtractFile unpacks a zip archive into ExtractInfo.ExtractPath under a modal progress window.
 * InstallFile runs an install command unless the registry uninstall keys already list the program
 * by its display name.
 */
namespace Utils.PrerequesDownload
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.Net;
    using System.ComponentModel;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Permissions;
    using System.IO.Compression;
    using log4net;
    using AMT_SW_GUI;
    using Utils.Configuration;

    public class PrerequisiteInstallManager
    {
        private static readonly ILog _debugLog = log4net.LogManager.GetLogger(typeof(PrerequisiteInstallManager));
        /// <summary>
        /// Both paths are read from AppConfig once, when the type is first used.
        /// </summary>
        private static readonly string filePath = AppConfig.PrerequisitDownloadPath;
        private static readonly string originalfilePath = AppConfig.OriginalPrerequisitDownloadPath;
        /// <summary>
        /// DownloadManagerForm reports its outcome with Succeeded, Failed or Canceled.
        /// </summary>
        public enum Status
        {
            Downloading,
            Extracting,
            Installing,
            Succeeded,
            Failed,
            Fail_Downlaoding,
            Fail_Extracting,
            Fail_Installing,
            Canceled
        }
        public ExtractInformation ExtractInfo { get; set; }
        public InstallInformation InstallInformation { get; set; } 
     
        /// <summary>
        /// Method to Extract from .zip archieve
        /// </summary>
        /// <param name="file_Path"></param>
        /// <returns></returns>
        public bool ExtractFile(string file_Path)
        {
            // Needs ExtractInfo to be set. An existing target folder is emptied first, files and
            // then subfolders recursively, so files from an earlier extraction cannot mix with the
            // new ones.
            string pathToExtract = ExtractInfo.ExtractPath;
            if (!Directory.Exists(pathToExtract))
            {
                Directory.CreateDirectory(pathToExtract);
            }
            else
            {
                foreach (string file in Directory.GetFiles(pathToExtract))
                {
                    File.Delete(file);
                }
                foreach (string subDirectory in Directory.GetDirectories(pathToExtract))
                {
                    Directory.Delete(subDirectory, true);
                }
            }
            using (ProgressWindow extractWindows = new ProgressWindow(new Action<BackgroundWorker, DoWorkEventArgs,object[]>((a,e,args) =>
            {
                ZipArchiveUtils.ExtractArchive(file_Path, pathToExtract);
            }), null, "Extract", "Extract in progress....", true, false))
            {
                // ShowDialog blocks until the extraction work ends; any exception the window
                // caught turns into a false result.
                extractWindows.ShowDialog();
                if (extractWindows.ExceptionCaught != null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

        }
       /// <summary>
       /// Method to Install 
       /// </summary>
       /// <param name="command"></param>
       /// <param name="path"></param>
       /// <param name="args"></param>
       /// <param name="installName"></param>
       /// <returns></returns>
        public bool InstallFile(string command, string path, string args, string installName)
        {
            //Check file is installed or not
            if (CheckInstalled(installName))
            {
                return true;
            }
            // Reached only when no uninstall entry matches installName; from here, true means the
            // command reported success.
            return InstallByCMD(command, path, args);  
        }

        /// <summary>
        /// Method to install by command 
        /// </summary>
        /// <param name="command"></param>
        /// <param name="path"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        bool InstallByCMD(string command, string path, string args)
        {
            _debugLog.Debug("started InstallByCMD()");
            try
            {
                bool commandStatus = false;
                
                // When path is not an existing folder the command is not run, and commandStatus
                // stays false.
                if (Directory.Exists(path))
                {
                    using (CMD cmd = new CMD())
                    {
                       _debugLog.DebugFormat("Running command {0} ,argumets {1} , path {2}",command,args,path);
                       string stdout = null, stderror = null;
                       commandStatus = cmd.RunCommandLine(path, command, args, out stdout, out stderror);
                       if (!commandStatus)
                       {
                           _debugLog.ErrorFormat("Comamnd failed , error outout is {0}", stderror);
                       }
                    }
                }
                return commandStatus;
            }
            catch (Exception ex)
            {

                // Any exception is shown to the user in a message box and reported as a failed
                // install.
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Method to Read Perquisite xml file
        /// </summary>
        /// <returns></returns>
        public static PrerequisiteList GetDownloadList()
        {
            // A missing file gives an empty list rather than an error.
            PrerequisiteList configuration = new PrerequisiteList();
            if (File.Exists(filePath))
            {
                configuration = XmlUtils.Deserialize<PrerequisiteList>(filePath, null);
            }
            // The URL refresh changes only the list in memory; nothing is written back to the file
            // here.
            if (CheckForInternetConnection())
            {
                UpdateIsoURL(configuration);
            }
            return configuration;
        }
        /// <summary>
        /// Method to UpdateISO path if checked for intenet connectivity 
        /// </summary>
        /// <param name="listofDownloads"></param>

        private static void UpdateIsoURL(PrerequisiteList listofDownloads)
        {
            try
            {
                string httpLoc = "https://distfiles.gentoo.org/releases/amd64/autobuilds/";
                // Only the first entry named exactly BootableISOImage is updated.
                Prerequisite value = listofDownloads.Where(x => x.DownloadInfo.Name == "BootableISOImage").FirstOrDefault();
                if (value != null)
                {
                    // A URL that already contains ".iso" is kept; only an empty URL or one without
                    // ".iso" triggers the lookup.
                    if (string.IsNullOrEmpty(value.DownloadInfo.Url.Value) || !value.DownloadInfo.Url.Value.Contains(".iso"))
                    {
                        using (WebClient web = new WebClient())
                        {
                            StreamReader read = new StreamReader(web.OpenRead(httpLoc + "latest-install-amd64-minimal.txt"));
                            string isoLine;
                            // Lines are read in order and the first one containing ".iso" wins; if
                            // none does, the URL stays as it was.
                            while ((isoLine = read.ReadLine()) != null)
                            {
                                if (isoLine.Contains(".iso"))
                                {
                                    StringBuilder Url = new StringBuilder(httpLoc);
                                    // Keeps the text up to and including ".iso" and drops the
                                    // rest, so the line "a/b.iso 12345" gives "a/b.iso", which is
                                    // appended to the mirror base address.
                                    string lastPath = isoLine.Substring(0, isoLine.IndexOf(".iso") + 4);
                                    Url.Append(lastPath);
                                    value.DownloadInfo.Url.Value = Url.ToString();
                                    break;
                                }
                            }
                            read.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A network or read failure is shown as an error message instead of being thrown
                // to the caller.
                MessageManager.ShowErrorMessage(string.Format("Error s{0}", e.Message), "Error");
            }
        }
        /// <summary>
        /// Method used to check Internet Connection for correct Path to ISO
        /// </summary>
        /// <returns></returns>
        public static bool CheckForInternetConnection()
        {
            // True only when opening AppConfig.InternetConnectionCheckUrl succeeds; any exception
            // counts as no connection.
            try
            {
                using (WebClient web = new WebClient())
                {
                    using (var stream = web.OpenRead(AppConfig.InternetConnectionCheckUrl))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Method to Update Perquisite XML file if checked for internet connection
        /// </summary>
        /// <param name="updatedList"></param>

        public static void UpdatePrerequisiteFile(PrerequisiteList updatedList)
        {
            try
            {
                // Snapshots the file's current contents before they are overwritten.
                // SaveOriginalParametersToFile does nothing once a snapshot exists, so only the
                // first update is captured. GetDownloadList may already have refreshed the ISO URL
                // in the list it returns, so that refreshed URL becomes part of the snapshot.
                SaveOriginalParametersToFile(GetDownloadList());
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(PrerequisiteList));
                using (TextWriter writer = new StreamWriter(filePath))
                {
                    serializer.Serialize(writer, updatedList);
                    // On Windows NT, the file's access rules are read back and applied to it again
                    // after writing.
                    if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT)
                        File.SetAccessControl(filePath, new FileSecurity(filePath, AccessControlSections.Access));
                }
            }
            catch(Exception e)
            {
                MessageManager.ShowErrorMessage(string.Format("Error s{0}", e.Message), "Error");
            }
            
        }

        /// <summary>
        /// Method Returns The InstallPath of Perquisite For Seamless Config Launch
        /// </summary>
        /// <param name="PrereqName"></param>
        /// <returns></returns>
        public string GetPrerequisiteInstallPath(string PrereqName)
        {
            // Matches by exact Name. Returns null when no entry matches, when DownloadPath or
            // NewName is missing, or when the combined file does not exist. Each call rereads the
            // XML file and may reach the network through GetDownloadList.
            Prerequisite required = GetDownloadList().Where(x => x.DownloadInfo.Name == PrereqName).FirstOrDefault();
            if (required?.DownloadInfo?.DownloadPath == null || required.DownloadInfo.NewName == null)
            {
                return null;
            }
            string path = Path.Combine(required?.DownloadInfo?.DownloadPath, required?.DownloadInfo?.NewName);
            if (File.Exists(path))
            {
                return path;
            }
            return null;
        }
        /// <summary>
        /// Method to Check for Software Installation Perquisites
        /// </summary>
        /// <param name="c_name"></param>
        /// <returns></returns>
        public static bool CheckInstalled(string c_name)
        {
            // An installed program has an uninstall entry under its display name.
            return !string.IsNullOrEmpty(c_name) && new[] { UninstallKey, UninstallKey32 }
                .Any(key => RegistryUtils.FindRegistryKeyByRecognizedValueMultiple(key, "DisplayName", c_name).Length > 0);
        }

        /// <summary>
        /// Holds the native uninstall entries, and UninstallKey32 holds those of 32-bit programs on
        /// 64-bit Windows. CheckInstalled searches both and returns true as soon as either lookup
        /// finds a key; an empty name gives false.
        /// </summary>
        private const string UninstallKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string UninstallKey32 = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Method Returns orginal Download Paths to xml file
        /// </summary>
        /// <returns></returns>
        public static PrerequisiteList GetOriginalDownloadList()
        {
            // Returns the saved original list. When none exists yet, the current list, with any
            // ISO URL refresh applied, becomes the original and is saved.
            PrerequisiteList configuration = new PrerequisiteList();
            if (File.Exists(originalfilePath))
            {
                configuration = XmlUtils.Deserialize<PrerequisiteList>(originalfilePath, null);
            }
            else
            {
                configuration = GetDownloadList();
                SaveOriginalParametersToFile(configuration);
            }
            return configuration;
        }

        /// <summary>
        /// Method to Save Orginal Configuration for Refreshing Downloads
        /// </summary>
        /// <param name="originalList"></param>
        private static void SaveOriginalParametersToFile(PrerequisiteList originalList)
        {
            // Writes only when no original file exists, so the first list saved remains the
            // original from then on.
            if (!File.Exists(originalfilePath))
            {
                File.Create(originalfilePath).Close();
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(PrerequisiteList));
                using (TextWriter writer = new StreamWriter(originalfilePath))
                {
                    serializer.Serialize(writer, originalList);
                    if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT)
                        File.SetAccessControl(originalfilePath, new FileSecurity(originalfilePath, AccessControlSections.Access));
                    writer.Close();
                }
            }
        }
    }
}
