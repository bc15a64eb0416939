/*
 * Drives an external command-line firmware tool through CMD. The constructor derives the tool
 * folder from the firmware major version, accepts only 8, and checks that the executable exists.
 * Each public method runs the tool with its own arguments and timeout. A nonzero exit code, empty
 * output or a false result from RunCommandLine counts as failure, and saving and flashing also
 * need a success phrase in the output. On success or failure, output is passed through
 * RemoveFWUpdateHeader to drop the tool's banner before the remainder is returned or put in the
 * exception message.
 */
using System;
using System.IO;
using Utils.Configuration;

namespace Utils
{
    public class FWUpdate
    {
        public const string FWUPDATE_8X_PATH = @"Extensions\Bin\FWUpdate\8.x";
        public const string FWUPDATE_8X_TOOL_NAME = "FWUpdLcl.exe";
        public const string FWUPDATE_8X_GET_VER_REMOVE_STRING = "Intel (R) Firmware Update Utility Version: 8.0.0.1067\r\nCopyright (C) 2007-2011, Intel Corporation.  All rights reserved.\r\n\r\nFW Version: ";
        public const string FWUPDATE_8X_HEADER_OUTPUT = "Intel (R) Firmware Update Utility Version: 8.0.0.1067\r\nCopyright (C) 2007-2011, Intel Corporation.  All rights reserved.\r\n\r\n";

        /// <summary>
        /// Set once by the constructor; only its Major part is read.
        /// </summary>
        private Version _fwVersion;

        /// <summary>
        /// Cuts the banner from the first "Intel (R) Firmware Update Utility Version" through the
        /// last "All rights reserved." and its line break.
        /// </summary>
        private string RemoveFWUpdateHeader(string fwUpdateInput)
        {
            int start = -1;
            int stop = -1;
            // IndexOf gives -1 when the banner's first line is absent.
            start = fwUpdateInput.IndexOf("Intel (R) Firmware Update Utility Version");
            // The marker must end in Environment.NewLine, so output whose line breaks differ from
            // it will not match.
            stop = fwUpdateInput.LastIndexOf("All rights reserved." + Environment.NewLine);
            string cleanedInput;
            // The banner must begin within the first three characters, and the closing marker must
            // come after it. With start 0 and stop 100, the removed length is 100 + 22 on Windows,
            // where the marker plus "\r\n" is 22 characters.
            if (start < 3 && stop > start)
            {
                // Removal length is stop - start + marker length, so everything up to the end of the
                // marker's line goes.
                cleanedInput = fwUpdateInput.Remove(start, 0 - start + stop + ("All rights reserved." + Environment.NewLine).Length);
            }
            else
            {
                // The raw tool output is embedded whole in the message for diagnosis.
                throw new Exception(String.Format("failed to parse FWUpdate tool output: {0}", fwUpdateInput));
            }

            return cleanedInput;
        }

        private string getVersionOfFWUpdateToUse()
        {
            // A major version of 8 yields "8.x", which the constructor compares against.
            return _fwVersion.Major.ToString() + ".x"; //only 8.x is supported
        }

        /// <summary>
        /// Assigned only in the constructor and used by every tool invocation as the working folder
        /// and executable name.
        /// </summary>
        private readonly string FWUpdatePath = "";
        private readonly string FWUpdateToolName = "";

        public FWUpdate(Version fwVersion) //In case will want to extend version support
        {
            _fwVersion = fwVersion;
            string fwUpdateVersion = getVersionOfFWUpdateToUse();
            // Any other major version throws, so no instance exists for unsupported firmware.
            if (fwUpdateVersion == "8.x")
            {
                string fwUpdatePath = @".\Extensions\Bin\FWUpdate\8.x";
                // The relative folder is turned into an absolute path by AppConfig before the
                // existence check and before any run.
                this.FWUpdatePath = AppConfig.GetAbsolutePath(fwUpdatePath);
                this.FWUpdateToolName = FWUPDATE_8X_TOOL_NAME;
            }
            else
            {
                throw new Exception(String.Format("FWUpdate does not support {0}, only 8.x", fwUpdateVersion));
            }

            // A backslash joins folder and file, so a Windows-style path is assumed.
            string fwUpdateFullName = this.FWUpdatePath + "\\" + this.FWUpdateToolName;
            // Failing here means later methods can assume the executable existed when the object
            // was built.
            if (!(System.IO.File.Exists(fwUpdateFullName)))
            {
                throw new Exception(String.Format("FWUpdate tool can not be found in the expected path: {0}", fwUpdateFullName));
            }
        }

        public string FWVersionFromFWUpdateTool()
        {
            const string params2FW = "-fwver";
            string retValue;
            string error;
            bool success;

            using (CMD cmdObj = new CMD())
            {
                // The 1500 passed as the timeout argument is far shorter than the 120000 used when
                // flashing.
                success = cmdObj.RunCommandLine(this.FWUpdatePath, this.FWUpdateToolName, params2FW, 1500, out retValue, out error);
                // Any one of these conditions is treated as failure, even when the tool produced
                // some output.
                if ((cmdObj.ExitCode != 0) || String.IsNullOrEmpty(retValue) || !success)
                {
                    string fwUpdateOutputCleaned = "";
                    // Only short output (under 500 characters) is cleaned for the message.
                    // RemoveFWUpdateHeader can itself throw, and its exception then carries the
                    // raw output instead.
                    if (!String.IsNullOrEmpty(retValue) && retValue.Length < 500)
                    {
                        fwUpdateOutputCleaned = RemoveFWUpdateHeader(retValue);
                        fwUpdateOutputCleaned = fwUpdateOutputCleaned.Replace("FW Version:", "").Trim();
                    }
                    else
                    {
                        fwUpdateOutputCleaned = "no output, tool exit code is :" + cmdObj.ExitCode.ToString();
                    }
                    throw new Exception("FWUpdate tool falied: " + fwUpdateOutputCleaned);
                }
            }

            // After the banner is cut, the "FW Version:" label is removed and the text is trimmed,
            // leaving only the version text that followed it.
            return RemoveFWUpdateHeader(retValue).Replace("FW Version:", "").Trim();
        }

        public string GetFWVersionOfImageFile(String imagePath)
        {
            const string params2FW = "-fwver";
            string retValue;
            string error;

            using (CMD cmdObj = new CMD())
            {
                // The image path is wrapped in quotes so that a path with spaces reaches the tool
                // as one argument.
                bool success = cmdObj.RunCommandLine(this.FWUpdatePath, this.FWUpdateToolName, (params2FW + " \"" + imagePath + "\""), 1500, out retValue, out error);
                if ((cmdObj.ExitCode != 0) || String.IsNullOrEmpty(retValue) || !success)
                {
                    string fwUpdateOutputCleaned = "";
                    if (!String.IsNullOrEmpty(retValue) && retValue.Length < 500)
                    {
                        fwUpdateOutputCleaned = RemoveFWUpdateHeader(retValue);
                        fwUpdateOutputCleaned = fwUpdateOutputCleaned.Replace("FW Version:", "").Trim();
                    }
                    else
                    {
                        fwUpdateOutputCleaned = "no output, tool exit code is :" + cmdObj.ExitCode.ToString();
                    }
                    throw new Exception("FWUpdate tool falied: " + fwUpdateOutputCleaned);
                }
            }

            return RemoveFWUpdateHeader(retValue).Replace("FW Version:", "").Trim();
        }

        /// <summary>
        /// Save 8.0 FW Image
        /// </summary>
        /// <param name="OutputFullPath"> Path to OutputFile </param>
        public void SaveImageWithFWUpdate(string OutputFullPath)
        {
            const string params2FW = "-save";
            string successString = "success";
            string retValue;
            string error;

            using (CMD cmdObj = new CMD())
            {
                bool success = cmdObj.RunCommandLine(this.FWUpdatePath, this.FWUpdateToolName, (params2FW + " \"" + OutputFullPath + "\""), 1500, out retValue, out error);
                // Success also needs the case-sensitive substring "success" in the output. The
                // method returns nothing and reports failure only by throwing.
                if ((cmdObj.ExitCode != 0) || String.IsNullOrEmpty(retValue) || !retValue.Contains(successString) || !success)
                {
                    string fwUpdateOutputCleaned = "";
                    if (!String.IsNullOrEmpty(retValue) && retValue.Length < 500)
                    {
                        fwUpdateOutputCleaned = RemoveFWUpdateHeader(retValue);
                        fwUpdateOutputCleaned = fwUpdateOutputCleaned.Replace("FW Version:", "").Trim();
                    }
                    else
                    {
                        fwUpdateOutputCleaned = "no output, tool exit code is :" + cmdObj.ExitCode.ToString();
                    }
                    throw new Exception("FWUpdate tool falied: " + fwUpdateOutputCleaned);
                }
            }
        }

        /// <summary>
        /// Flash an FW image
        /// </summary>
        /// <param name="inputFullPath"> Full path to the input file </param>
        public void FWUpdateWithFWUpdate(string inputFullPath)
        {
            const string params2FW = "-allowsv -Y -F";
            string successString = "FW Update is complete";

            // The image file is checked before the tool is launched, so a missing file never
            // starts a flash.
            if (!(System.IO.File.Exists(inputFullPath)))
            {
                throw new Exception(String.Format("FWUpdate tool can not be found in the expcted path: {0}", inputFullPath));
            }

            string retValue;
            string error;

            using (CMD cmdObj = new CMD())
            {
                // The long timeout value of 120000 gives flashing far more time than the 1500 used
                // for queries.
                bool success = cmdObj.RunCommandLine(this.FWUpdatePath, this.FWUpdateToolName, (params2FW + " \"" + inputFullPath + "\""), 120000, out retValue, out error);
                // The output must contain "FW Update is complete"; an exit code of zero alone is
                // not enough.
                if ((cmdObj.ExitCode != 0) || String.IsNullOrEmpty(retValue) || !retValue.Contains(successString) || !success)
                {
                    string fwUpdateOutputCleaned = "";
                    if (!String.IsNullOrEmpty(retValue) && retValue.Length < 500)
                    {
                        fwUpdateOutputCleaned = RemoveFWUpdateHeader(retValue);
                        fwUpdateOutputCleaned = fwUpdateOutputCleaned.Replace("FW Version:", "").Trim();
                    }
                    else
                    {
                        fwUpdateOutputCleaned = "no output, tool exit code is :" + cmdObj.ExitCode.ToString();
                    }
                    throw new Exception("FWUpdate tool falied: " + fwUpdateOutputCleaned);
                }
            }
        }

        /// <summary>
        /// Get FWUpdate tool version
        /// </summary>
        public string GetFWUpdateToolVersion()
        {
            const string params2FW = "-ver";
            string retValue;
            string error;

            using (CMD cmdObj = new CMD())
            {
                bool success = cmdObj.RunCommandLine(this.FWUpdatePath, this.FWUpdateToolName, (params2FW), 1500, out retValue, out error);
                if ((cmdObj.ExitCode != 0) || String.IsNullOrEmpty(retValue) || !success)
                {
                    string fwUpdateOutputCleaned = "";
                    if (!String.IsNullOrEmpty(retValue) && retValue.Length < 500)
                    {
                        fwUpdateOutputCleaned = RemoveFWUpdateHeader(retValue);
                        fwUpdateOutputCleaned = fwUpdateOutputCleaned.Replace("FW Version:", "").Trim();
                    }
                    else
                    {
                        fwUpdateOutputCleaned = "no output, tool exit code is :" + cmdObj.ExitCode.ToString();
                    }
                    throw new Exception("FWUpdate tool falied: " + fwUpdateOutputCleaned);
                }

                return retValue.Replace("Intel (R) Firmware Update Utility Version:", "").Replace("Copyright (C) 2007-2011, Intel Corporation.  All rights reserved.", "").Trim();
            }
        }
    }
}
