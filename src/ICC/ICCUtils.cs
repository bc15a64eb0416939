/*
 * Drives an external CCT command-line tool and turns its text output into settings, profile,
 * clock-range and register-check results. The constructor reads the platform's version from the
 * supported-platform configuration. Above 12 it swaps in another executable, command syntax,
 * separator and the labels the parsers search for. Query methods call RunCCTTool, which picks the
 * tool folder by platform version and judges success from the exit code and output text. They then
 * scan the returned text line by line with Contains on those labels. ParseChipsetInitSettingsData
 * and CompareICCResultvsCSV parse text handed to them instead of running the tool.
 */
using APSCommon;
using APSCommon.General;
using log4net;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using vProSystemAccessLib;

namespace Utils.ICC
{
    public class ICCUtils
    {
        /// <summary>
        /// Platform version parsed in the constructor; it stays 0 when no configured platform
        /// matches or its Version text doesn't parse, and 0 selects the older output format
        /// wherever it is tested.
        /// </summary>
        private double version;

        private static ILog _logger = LogManager.GetLogger(typeof(ICCUtils));

        #region Common Variable

        /// <summary>
        /// Default command arguments and executable for the older tool; when version is above 12
        /// the constructor replaces the executable and some of these, but leaves the clock-range,
        /// lock-state and current-register commands as they are.
        /// </summary>
        private string GetBCLKSettCommand = "gc bclk current";
        private string CCTTool = "cctwin.exe";

        private string SetBclkSettCommand = "sc bclk 99000000 0 perm";

        private string GetProfileCommand = "gp";
        private string GetClockRangeCommand = "gcdr";
        private string GetFWLockStateCommand = "gl";
        private string GetCurrentProfileRegistersCommand = "gr curregs";
        private string GetChipsetInitSettingsCommand = "gm";
        private string GetBootStatusReportCommand = "gcc";

        /// <summary>
        /// Labels searched for with Contains in the tool's output lines; one label can be a
        /// substring of another (changeallowed sits inside freqchangeallowed), so several checks
        /// run in a set order or exclude the longer label.
        /// </summary>
        private string BCLK_freqchangeallowed = "freqchangeallowed";
        private string BCLK_changeallowed = "changeallowed";
        private string BCLK_min_frequency = "min frequency";
        private string BCLK_ssc_percent = "ssc percent";
        private string BCLK_max_ssc_percent = "max ssc percent";
        private string BCLK_number_of_icc_profiles = "number_of_icc_profiles";
        private string BCLK_failsafe_boot_profile_index = "failsafe_boot_profile_index";
        private string BCLK_icc_profile_is_selected_by = "icc_profile_is_selected_by";
        private string BCLK_current_boot_profile_index = "current_boot_profile_index";
        private string BCLK_Name_Profile = "Name =";
        private string BCLK_clock_id = "clock_id";
        private string BCLK_clock_usage = "clock_usage";
        private string BCLK_frequency_min = "frequency_min";
        private string BCLK_frequency_max = "frequency_max";
        private string BCLK_FW_Lock_State = "FW Lock State";
        private string BCLK_icc_boot_status_report = "icc_boot_status_report";
        private string BCLK_CRC = "CRC";
        private string BCLK_Version = "Version  :";
        private string BCLK_Product = "Product";
        private string BCLK_Stepping = "Stepping";
        private string BCLK_Length = "Length";
        private string BCLK_Length_Value = "0x0000 :";
        private string BCLK_error = "error";
        private string BCLK_warning = "warning";
        private string BCLK_flags = "flags";
        private string BCLK_record_length = "record_length";
        private string BCLK_heci_cmd_status = "heci cmd status";
        private string BCLK_heci_Success_status = "HECI CMD Status = 0x00000000 (SUCCESS)";
        private string BCLK_Failure_status = "(FAILURE)";

        /// <summary>
        /// Separator between a label and its value: '=' for the older output, ':' once the
        /// constructor switches to the newer format.
        /// </summary>
        private char[] BCLK_String_Split = new char[] { '=' };

        #endregion

        public ICCUtils()
        {
            // TryParse leaves version at 0 when no platform matches, because the null Version then
            // fails to parse; for example, a configured Version of 14.0 gives 14 and switches to
            // the newer format, while 12 keeps the older one.
            double.TryParse(Utils.PlatfromDefinitions.SupportedPlatformsConfigurations.Instance.SupportedPlatforms
                    .FirstOrDefault(s => s.APSPlatformVersion.Equals(PchSpiFlash.PlatformVersion.ToString()))?.Version, out version);
            if (version > 12)
            {
                CCTTool = "cct.exe";
                GetProfileCommand = "-gp";
                GetBCLKSettCommand = "-gc -clock bclk -get-type current";
                SetBclkSettCommand = "-sc -clock bclk -freq 99000000 -ssc 3 -set-type permanent";
                GetChipsetInitSettingsCommand = "-rm -offset 0x0 -length 0x00ff -file txt.bin";
                GetBootStatusReportCommand = "-gcc";
                BCLK_String_Split = new char[] { ':' };
                BCLK_changeallowed = "Support Change Allowed";
                BCLK_min_frequency = "Min Frequency:";
                BCLK_ssc_percent = "SSC Percent:";
                BCLK_max_ssc_percent = "Max SSC %:";
                BCLK_number_of_icc_profiles = "Number Of Profiles: ";
                BCLK_failsafe_boot_profile_index = "Failsafe Profile ID:";
                BCLK_icc_profile_is_selected_by = "Profile Changeable at Runtime:";
                BCLK_current_boot_profile_index = "Current Profile ID:";
                BCLK_Name_Profile = "Name:";
                BCLK_icc_boot_status_report = "icc_boot_status_report";
                BCLK_CRC = "CRC";
                BCLK_Version = "Version  :";
                BCLK_Product = "Product";
                BCLK_Stepping = "Stepping";
                BCLK_Length = "Length";
                BCLK_Length_Value = "0x0000 :";
                BCLK_error = "error";
                BCLK_warning = "warning";
                BCLK_heci_cmd_status = "heci cmd status";
                BCLK_heci_Success_status = "Success";
                BCLK_Failure_status = "FAIL";
            }
        }

        #region Methods

        /// <summary>
        /// Get the  BCLK settings by use the cctwin.exe
        /// </summary>
        /// <param name="cctToolGetResults"></param> true when tool runs ok false otherwhise.
        /// <param name="CCTOutput"></param> Results of the tool
        /// <returns></returns>
        public BCLKSettings GetBCLKPLLSettings(out Boolean cctToolGetResults, out String CCTOutput)
        {
            String strTmp;
            // Initialize output variables
            CCTOutput = String.Empty;
            cctToolGetResults = false;

            // Execute the cctwin.exe with the argument to get BCLK settings
            CCTOutput = RunCCTTool(GetBCLKSettCommand, out cctToolGetResults);
            // The output is parsed even when cctToolGetResults is false; settings whose labels are
            // missing keep their defaults, and a value that isn't an integer makes Int32.Parse
            // throw.
            using (StringReader Strreader = new StringReader(CCTOutput))
            {
                strTmp = String.Empty;
                BCLKSettings BCLKConfig = new BCLKSettings();

                // The cctwin.exe return a big string so we need to read the string until we found the values that I need
                #region Read the lines into the Stringreader
                while (Strreader.Peek() != -1)
                {
                    strTmp = Strreader.ReadLine();
                    // The newer format does not replace the freqchangeallowed label, so its line
                    // is matched in both formats; newer output gives Yes or No, and anything other
                    // than No maps to 1, while older output gives the number itself after ':'.
                    if (strTmp.Contains(BCLK_freqchangeallowed))
                    {
                        if (version > 12)
                        {
                            if (strTmp.Split(new char[] { ':' })[1].Trim().Equals("No"))
                            {
                                BCLKConfig.FreqChangeAllowed = 0;
                            }
                            else
                            {
                                BCLKConfig.FreqChangeAllowed = 1;
                            }
                        }
                        else
                        {
                            BCLKConfig.FreqChangeAllowed = Int32.Parse(strTmp.Split(new char[] {':'})[1].Trim());
                        }

                    }
                    // "change_allowed" is also accepted so the older underscore spelling still
                    // matches; the freqchangeallowed line, which holds this label too, is read above.
                    else if (strTmp.Contains(BCLK_changeallowed) || strTmp.Contains("change_allowed"))
                    {
                        if (version > 12)
                        {
                            if (strTmp.Split(new char[] { ':' })[1].Trim().Equals("No"))
                            {
                                BCLKConfig.ChangeAllowed = 0;
                            }
                            else
                            {
                                BCLKConfig.ChangeAllowed = 1;
                            }
                        }
                        else
                        {
                            BCLKConfig.ChangeAllowed = Int32.Parse(strTmp.Split(new char[] { ':' })[1].Trim());
                        }

                    }
                    // Takes the text after the separator and keeps its first space- or
                    // tab-separated token, e.g. "min frequency = 96000000 Hz" gives 96000000.
                    if (strTmp.Contains(BCLK_min_frequency))
                    {
                        BCLKConfig.Min_BCLKFrequency = Int32.Parse(strTmp.Split(BCLK_String_Split)[1].Trim().Split(new char[] { ' ', '\t' })[0].Trim());
                    }
                    // With the older labels, "ssc percent" is also contained in "max ssc percent",
                    // so without this exclusion the maximum would overwrite the value.
                    if (strTmp.Contains(BCLK_ssc_percent) && !strTmp.Contains(BCLK_max_ssc_percent))
                    {
                        BCLKConfig.BCLK_SSC_Percent = Int32.Parse(strTmp.Split(BCLK_String_Split)[1].Trim());
                    }
                }
                #endregion
                return BCLKConfig;
            }
        }

        /// <summary>
        /// Use the cctwin.exe tool to set the BCLK settings
        /// </summary>
        /// <param name="result"></param> true when tool run ok and the settings are reflected , false otherwise
        /// <param name="cctOutput"></param> Results of the tool
        /// <returns></returns>
        public string SetBCLKPLLSettings(out bool result, out String cctOutput)
        {
            Boolean cctToolGetResults = false;
            Boolean cctToolResults;
            String _CCTResult = String.Empty;

            cctOutput = String.Empty;
            // Get the BCLK current Settings
            this.GetBCLKPLLSettings(out cctToolGetResults, out cctOutput);

            // If parsing in the preceding read throws, the set command never runs.
            _CCTResult = String.Empty;
            // Execute the cctwin.exe with the argument to set BCLK settings
            _CCTResult = RunCCTTool(SetBclkSettCommand, out cctToolResults);
            // result is true only when both the preceding read of current settings and the set run
            // succeeded; cctOutput carries the read's output, the return value is the set run's
            // output, and the read's parsed settings are discarded.
            if (cctToolResults == false || cctToolGetResults == false)
            {
                result = false;
                return _CCTResult;
            }
            else
            {
                result = true;
                return _CCTResult;
            }
        }

        /// <summary>
        /// Return the profile by using the cctwin.exe
        /// </summary>
        /// <returns></returns>
        public GetProfileResult GetProfile()
        {
            _logger.Debug("GetProfile() -- Start");
            String _CCTResult = String.Empty;
            // Execute the cctwin.exe with the argument to get profiles
            Boolean cctToolResults;
            // cctToolResults is not checked, so output from a failed run is parsed too.
            _CCTResult =  RunCCTTool(GetProfileCommand, out cctToolResults);
            _logger.DebugFormat("CCTOutput {0}", _CCTResult);
            using (StringReader Strreader = new StringReader(_CCTResult))
            {
                String tmp = String.Empty;
                GetProfileResult result = new GetProfileResult();

                while (Strreader.Peek() != -1)
                {
                    tmp = Strreader.ReadLine();
                    _logger.DebugFormat("tmp {0}",tmp);
                    // Because of the else-if chain, each line fills at most one field, and the
                    // first label it contains wins.
                    if (tmp.Contains(BCLK_number_of_icc_profiles))
                    {
                        result.number_of_icc_profiles = Int32.Parse(tmp.Split(BCLK_String_Split)[1].Trim());
                        _logger.DebugFormat("number_of_icc_profiles {0}", result.number_of_icc_profiles);
                    }
                    else if (tmp.Contains(BCLK_failsafe_boot_profile_index))
                    {
                        result.failsafe_boot_profile_index = Int32.Parse(tmp.Split(BCLK_String_Split)[1].Trim());
                        _logger.DebugFormat("failsafe_boot_profile_index {0}", result.failsafe_boot_profile_index);
                    }
                    else if (tmp.Contains(BCLK_icc_profile_is_selected_by))
                    {
                        // Splits on ':' in both formats; a value of Yes is replaced by a fixed
                        // phrase, and anything else is stored as the tool printed it.
                        if (tmp.Split(new char[] { ':' })[1].Trim().Equals("Yes"))
                        {
                            result.icc_profile_is_selected_by = "runtime profile selection allowed";
                        }
                        else
                        {
                            result.icc_profile_is_selected_by = tmp.Split(new char[] { ':' })[1].Trim();
                        }
                        _logger.DebugFormat("icc_profile_is_selected_by {0}", result.icc_profile_is_selected_by);
                    }
                    else if (tmp.Contains(BCLK_current_boot_profile_index))
                    {
                        result.current_boot_profile_index = Int32.Parse(tmp.Split(BCLK_String_Split)[1].Trim());
                        _logger.DebugFormat("current_boot_profile_index {0}", result.current_boot_profile_index);
                    }
                    else if (tmp.Contains(BCLK_Name_Profile))
                    {
                        ProfileInfo info = new ProfileInfo();
                        // The profile name is the first space- or tab-separated token after the
                        // separator.
                        info.ProfileName = tmp.Split(BCLK_String_Split)[1].Trim().Split(new char[] { ' ', '\t' })[0];
                        // Older output puts the profile base on the next line, which this branch
                        // consumes so the outer loop won't read it again; if the name line is the
                        // last one, ReadLine returns null and the Split throws. Newer output holds
                        // the base as the third separator-delimited field of the name line itself.
                        if (version <= 12)
                        {
                            tmp = Strreader.ReadLine();
                            info.ProfileBase = tmp.Split(BCLK_String_Split)[1].Trim();
                        }
                        else
                        {
                            info.ProfileBase = tmp.Split(BCLK_String_Split)[2].Trim();
                        }
                        _logger.DebugFormat("ProfileName={0},ProfileBase={1}  ", info.ProfileName, info.ProfileBase);
                        result.AvailableProfiles.Add(info);
                    }
                }
                _logger.DebugFormat("result.AvailableProfiles={0}", result.AvailableProfiles);
                _logger.DebugFormat("result.current_boot_profile_index={0}", result.current_boot_profile_index);
                // Picks the profile at current_boot_profile_index in parse order, so three parsed
                // profiles and index 1 give the second one; an empty list or an index outside it
                // throws ArgumentOutOfRangeException.
                result.SelectedProfile = result.AvailableProfiles[result.current_boot_profile_index];
                _logger.DebugFormat("result.SelectedProfile={0}", result.SelectedProfile);
                _logger.Debug("GetProfile() -- End");
                return result;
            }
        }

        /// <summary>
        /// Return the clock Range definitions
        /// </summary>
        /// <returns></returns>
        public List<ClockRange> GetClockRangeDefinition(out string cctResult)
        {
            string _CCTOutput = String.Empty;
            // Execute the cctwin.exe with the argument to get clock definitions
            Boolean cctToolResults;
            _CCTOutput = RunCCTTool(GetClockRangeCommand, out cctToolResults);
            List<ClockRange> _cr = new List<ClockRange>();
            // The output is parsed only on success, and cctResult is then "Passed"; otherwise
            // cctResult holds the raw tool output and the list is empty.
            if (cctToolResults)
            {
                using (StringReader Strreader = new StringReader(_CCTOutput))
                {
                    String tmp = String.Empty;
                    tmp = String.Empty;

                    while (Strreader.Peek() != -1)
                    {
                        // A new ClockRange is built for every line but added only when that line
                        // holds a clock_id.
                        ClockRange newCR = new ClockRange();
                        tmp = Strreader.ReadLine();

                        if (tmp.Contains(BCLK_clock_id))
                        {

                            // Splits on single spaces and tabs, so the id is token 2 and the name
                            // is token 3, e.g. "clock_id = 5 BCLK" gives id 5 and name BCLK;
                            // repeated blanks produce empty tokens that shift these positions.
                            newCR.Id = Int32.Parse(tmp.Split(new char[] { ' ', '\t' })[2].Trim());
                            newCR.Name = tmp.Split(new char[] { ' ', '\t' })[3].Trim();

                            // Reads exactly the next nine lines for this clock's usage and
                            // frequency fields, whether or not they belong to it; a clock_id among
                            // them does not start a new entry, and running out of lines leaves tmp
                            // null, so Contains throws.
                            for (int i = 0; i < 9; i++)
                            {
                                tmp = Strreader.ReadLine();

                                if (tmp.Contains(BCLK_clock_usage))
                                {
                                    newCR.clock_usage = tmp.Split(BCLK_String_Split)[1].Trim();
                                }
                                else if (tmp.Contains(BCLK_frequency_min))
                                {
                                    // Keeps the number before any unit, e.g. "frequency_min = 24.0
                                    // MHz" gives 24.0.
                                    newCR.frequency_min = double.Parse(tmp.Split(BCLK_String_Split)[1].Trim().Split(new char[] { ' ', '\t' })[0].Trim());
                                }
                                else if (tmp.Contains(BCLK_frequency_max))
                                {
                                    newCR.frequency_max = double.Parse(tmp.Split(BCLK_String_Split)[1].Trim().Split(new char[] { ' ', '\t' })[0].Trim());
                                }
                            }

                            _cr.Add(newCR);
                        }
                    }
                    cctResult = "Passed";
                }
            }
            else
            {
                cctResult = _CCTOutput;
            }

            return _cr;
        }

        /// <summary>
        /// Return the FWLock State
        /// </summary>
        /// <returns></returns>
        /// <paramref name="cctResult"/> Results of the tool
        public int GetFWLockState(out string cctResult)
        {
            string _CCTOutput = String.Empty;
            // Execute the cctwin.exe with the argument to get FW Lock state.
            Boolean cctToolResults;
            _CCTOutput = RunCCTTool(GetFWLockStateCommand, out cctToolResults);
            // Stays -1 when the tool fails or no FW Lock State line is found; cctResult gets the
            // raw output either way.
            int result = -1;

            if (cctToolResults)
            {
                using (var Strreader = new StringReader(_CCTOutput))
                {
                    var tmp = String.Empty;
                    while (Strreader.Peek() != -1)
                    {
                        tmp = Strreader.ReadLine();

                        // When several lines match, the last one wins; only the first character
                        // after ':' is kept, so a two-digit value such as 12 yields 1, and a
                        // non-digit makes Int16.Parse throw.
                        if (tmp.Contains(BCLK_FW_Lock_State))
                        {
                            // The result from the tool is like FW Lock state : 3 we want the 3
                            result = Int16.Parse(tmp.Split(new char[] { ':' })[1].Trim().ElementAt(0).ToString());
                        }
                    }
                }
            }
            cctResult = _CCTOutput;
            return result;
        }

        /// <summary>
        /// Return the Current profiles registers
        /// </summary>
        /// <returns></returns>
        public string GetCurrentProfileRegisters(out bool result)
        {
            string _CCTOutput = String.Empty;
            // Execute the cctwin.exe with the argument to get Current Profile Registers.
            Boolean cctToolResults;
            _CCTOutput = RunCCTTool(GetCurrentProfileRegistersCommand, out cctToolResults);
            // Returns the raw tool output unparsed; result only mirrors RunCCTTool's success flag.
            result = cctToolResults;
            return _CCTOutput;
        }

        /// <summary>
        /// Get Boot Status Report
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public string GetBootStatusReport(out bool result)
        {
            string _CCTOutput = String.Empty;
            // Execute the cctwin.exe with the argument to get Boot Status Report.
            Boolean cctToolResults;
            _CCTOutput = RunCCTTool(GetBootStatusReportCommand, out cctToolResults);
            var Strreader = new StringReader(_CCTOutput);
            var tmp = String.Empty;
            var reportBootStatus = String.Empty;

            // Scans the output even when the run failed; the value stays empty when no
            // icc_boot_status_report line exists.
            while (Strreader.Peek() != -1)
            {
                tmp = Strreader.ReadLine();

                if (tmp.Contains(BCLK_icc_boot_status_report))
                {
                    // The result from the tool contains icc_boot_status_report :    0x0000b006 (Change Successful) we just want the 
                    //0x0000b006
                    reportBootStatus = tmp.Split(BCLK_String_Split)[1].Trim().Split(new char[] { ' ', '\t' })[0];
                    // Only the first matching line is used.
                    break;
                }
            }

            result = cctToolResults;
            return reportBootStatus;
        }

        /// <summary>
        /// Get the Chipset Init Settings
        /// </summary>
        /// <returns></returns>
        public string GetChipsetInitSettings(out bool result)
        {
            string _CCTOutput = String.Empty;
            // Execute the cctwin.exe with the argument to get the chipset init settings.
            Boolean cctToolResults;
            _CCTOutput = RunCCTTool(GetChipsetInitSettingsCommand, out cctToolResults);
            // Returns the raw output unparsed, with result mirroring RunCCTTool's success flag.
            result = cctToolResults;
            return _CCTOutput;
        }

        /// <summary>
        /// Parse the chipset init settings string and parse to Chipset Init Settings object.
        /// </summary>
        /// <param name="chipsetInitsettings"></param>
        /// <returns></returns>
        public ChipsetInitSettings ParseChipsetInitSettingsData(string chipsetInitsettings)
        {
            // Labels are tested in a fixed else-if order, so a line containing CRC is never read
            // as Version, Product, Stepping or Length; the Length line must come before the dump,
            // because the dump's size is taken from it.
            using (var Strreader = new StringReader(chipsetInitsettings))
            {
                var tmp = String.Empty;
                ChipsetInitSettings chipsetInitSettings = new ChipsetInitSettings();

                while (Strreader.Peek() != -1)
                {
                    tmp = Strreader.ReadLine();
                    if (tmp.Contains(BCLK_CRC))
                    {
                        // The result from the tool contains CRC : 0xaa996767 we want the 0xaa996767
                        chipsetInitSettings.CRC = UInt32.Parse(tmp.Split(new char[] { ':' })[1].Trim().Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                    }
                    else if (tmp.Contains(BCLK_Version))
                    {
                        // Version, Stepping and Length are hex after ':' with the 0x prefix
                        // removed, e.g. "Length : 0x40" gives 64.
                        chipsetInitSettings.Version = UInt32.Parse(tmp.Split(new char[] { ':' })[1].Trim().Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                    }
                    else if (tmp.Contains(BCLK_Product))
                    {
                        chipsetInitSettings.Product = tmp.Split(new char[] { ':' })[1].Trim();
                    }
                    else if (tmp.Contains(BCLK_Stepping))
                    {
                        chipsetInitSettings.Stepping = UInt32.Parse(tmp.Split(new char[] { ':' })[1].Trim().Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                    }
                    else if (tmp.Contains(BCLK_Length))
                    {
                        chipsetInitSettings.Length = UInt32.Parse(tmp.Split(new char[] { ':' })[1].Trim().Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                    }
                    else if (tmp.Contains(BCLK_Length_Value))
                    {
                        // The dump is flattened into one token list, then re-read as 16 two-byte
                        // values followed by four-byte values, each rewritten most significant
                        // byte first.
                        var newTmp_v = new List<string>();
                        var newTmp2_v = new List<string>();
                        var totalLines = new List<string>();

                        // Each line of the dump holds 16 bytes, so the number of lines to read
                        // is the ceiling of Length / 16.
                        var numberOfLinesToUse = Math.Ceiling((double)chipsetInitSettings.Length / 16);

                        // Length 0x40 (64) reads 4 lines, and Length 100 reads ceiling(6.25) = 7;
                        // with Length still 0, no lines are read and the GetRange below throws.
                        for (int lines = 0; lines < numberOfLinesToUse; lines++)
                        {
                            // Keeps only the text after the offset's ':' and splits it on single
                            // spaces and tabs; extra blanks add empty tokens that shift every
                            // later position.
                            totalLines.AddRange(tmp.Split(new char[] { ':' })[1].Trim().Split(new char[] { ' ', '\t' }));
                            // Reading ahead consumes the dump; the line read after the last dump
                            // line is overwritten by the outer loop's next ReadLine, so it is
                            // never checked for a label.
                            tmp = Strreader.ReadLine();
                        }

                        // Tokens 0 to 3 are skipped, and tokens 4 to 35 form 16 pairs, each
                        // reversed, e.g. 34 12 becomes 1234; fewer than 36 tokens make GetRange
                        // throw.
                        for (int n = 4; n < 36; n += 2)
                        {
                            List<string> newTmp = totalLines.GetRange(n, 2);
                            newTmp.Reverse();
                            newTmp_v.Add(String.Join(String.Empty, newTmp));
                        }
                        chipsetInitSettings.GroupTable = newTmp_v;

                        // From token 36 on, groups of four are reversed, e.g. 78 56 34 12 becomes
                        // 12345678; a remainder of one to three tokens makes GetRange throw.
                        for (int n = 36; n < totalLines.Count; n += 4)
                        {
                            List<string> newTmp = totalLines.GetRange(n, 4);
                            newTmp.Reverse();
                            newTmp2_v.Add(String.Join(String.Empty, newTmp));
                        }
                        chipsetInitSettings.Entries = newTmp2_v;
                    }
                }
                return chipsetInitSettings;
            }
        }

        /// <summary>
        /// Compare the current chipset init setting with a csv file.
        /// </summary>
        /// <param name="iccRegisters"></param>
        /// <param name="csvFilePath"></param>
        /// <returns></returns>
        public Tuple<bool, string> CompareICCResultvsCSV(string iccRegisters, string csvFilePath)
        {
            // The CSV is read in full first; every row needs name, behaviour, hex value and hex
            // mask columns, and a header row or a short row makes parsing throw.
            using (var Strreader = new StringReader(iccRegisters))
            {
                var tmp = String.Empty;
                var sb = new StringBuilder();
                var csvLine = new List<ICCRecordRegister>();

                var allRegisterValid = true;
                using (StreamReader sr = new StreamReader(System.IO.File.OpenRead(csvFilePath)))
                {
                    while (!sr.EndOfStream)
                    {
                        ICCRecordRegister record = new ICCRecordRegister();
                        string[] splitLine = sr.ReadLine().Split(new char[] { ',' });
                        ICCRecordRegister.FailureBehaviour behavior = ICCRecordRegister.FailureBehaviour.Error;
                        splitLine[1] = splitLine[1].Trim();
                        // Behaviour defaults to Error; the column is lowercased before matching,
                        // so Warning, WARNING and warning all give Warning.
                        if (splitLine[1].ToLower().Contains(BCLK_error))
                        {
                            behavior = ICCRecordRegister.FailureBehaviour.Error;
                        }
                        else if (splitLine[1].ToLower().Contains(BCLK_warning))
                        {
                            behavior = ICCRecordRegister.FailureBehaviour.Warning;
                        }
                        // The 0x prefix is optional; values are parsed as hex either way.
                        splitLine[2] = splitLine[2].Replace("0x", string.Empty).Trim();
                        splitLine[3] = splitLine[3].Replace("0x", string.Empty).Trim();

                        record.Name = splitLine[0].Trim();
                        record.FailureStatus = behavior;
                        record.Value = UInt32.Parse(splitLine[2], System.Globalization.NumberStyles.HexNumber);
                        record.Mask = UInt32.Parse(splitLine[3], System.Globalization.NumberStyles.HexNumber);
                        csvLine.Add(record);
                    }
                }
                // Registers are read only from the line after a flags line that is directly
                // followed by a record_length line, up to the next heci cmd status line or blank
                // line.
                var startParsing = false;

                while (Strreader.Peek() != -1)
                {
                    tmp = Strreader.ReadLine();
                    if (tmp.ToLower().Contains(BCLK_flags))
                    {
                        tmp = Strreader.ReadLine();
                        if (tmp.ToLower().Contains(BCLK_record_length))
                        {
                            tmp = Strreader.ReadLine();
                            startParsing = true;
                        }
                    }
                    // This stop check also runs on the line read just after record_length, so a
                    // blank line there ends parsing before any register is read; a later flags and
                    // record_length pair starts parsing again.
                    if (tmp.ToLower().Contains(BCLK_heci_cmd_status) || string.IsNullOrWhiteSpace(tmp))
                    {
                        startParsing = false;
                    }
                    if (startParsing)
                    {
                        var iccReg = new ICCRecordRegister();
                        // Name and value come from either side of the separator, e.g. "REG = 0x1F"
                        // gives name REG and value 31; a line without the separator makes the [1]
                        // index throw.
                        var regValueWithoutHex = tmp.Split(BCLK_String_Split)[1].Trim().Replace("0x", string.Empty);
                        iccReg.Name = tmp.Split(BCLK_String_Split)[0].Trim().ToString();
                        iccReg.Value = UInt32.Parse(regValueWithoutHex, System.Globalization.NumberStyles.HexNumber);

                        // Names must match exactly, including case; when the CSV has duplicate
                        // names, the first row is used.
                        var found = csvLine.Where(r => r.Name == iccReg.Name).FirstOrDefault();

                        // Only bits set in the mask are compared: current 0x5, expected 0x4 and
                        // mask 0x4 give (0x5 ^ 0x4) & 0x4 = 0, a pass; a mask of 0 accepts any
                        // value.
                        if (found != null)
                        {
                            // Here we check if the register is one of those we must check if it is maked for some bits, for example
                            // in Zero Power when checking register 0x9A2C (wake up event register), the bit 18 could be enable due to RTC and then we must
                            // not take it into account.
                            if (((iccReg.Value ^ found.Value) & found.Mask) == 0)
                            {
                                continue;
                            }

                            // Only an Error row clears allRegisterValid; a Warning mismatch is
                            // reported in the text but keeps the overall result true.
                            switch (found.FailureStatus)
                            {
                                case ICCRecordRegister.FailureBehaviour.Error:
                                    sb.AppendLine(String.Format("Error: Register {0} current value is: 0x{1:X}, but the expected value is: 0x{2:X}", iccReg.Name, iccReg.Value, found.Value));
                                    allRegisterValid = false;
                                    break;
                                case ICCRecordRegister.FailureBehaviour.Warning:
                                    sb.AppendLine(String.Format("Warning: Register {0} current value is: 0x{1:X}, but the expected value is: 0x{2:X}", iccReg.Name, iccReg.Value, found.Value));
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            // A register missing from the CSV always counts as an error.
                            sb.AppendLine(String.Format("Error: Register {0} current value is: 0x{1:X}, but it doesn't have expected value.", iccReg.Name, iccReg.Value));
                            allRegisterValid = false;
                            continue;
                        }
                    }
                }

                // Item1 is false if any error was found; Item2 holds one line per mismatch or
                // unknown register, and is empty when everything matched.
                return new Tuple<bool, string>(allRegisterValid, sb.ToString());
            }
        }

        /// <summary>
        /// Send command to CCT Tool and return result
        /// </summary>
        /// <param name="args"> Arguments for CCT tools</param>
        /// <param name="result"> True for success</param>
        /// <returns></returns>
        private string RunCCTTool(string args, out bool result)
        {
            _logger.Debug("RunCCTTool() -- Start");
            // The tool folder comes from the platform version: ME_11 is fixed to 11.5, other
            // platforms use the Version of the matching configured platform, and an unconfigured
            // platform throws ArgumentOutOfRangeException.
            var fVersion = PchSpiFlash.PlatformVersion;
            System.Version vers = null;
            if (fVersion == PlatformVersion.ME_11)
            {
                vers = new Version(11, 5);
            }
            else
            {
                var versionObject = Utils.PlatfromDefinitions.SupportedPlatformsConfigurations.Instance.SupportedPlatforms
                          .FirstOrDefault(s => s.APSPlatformVersion.Equals(fVersion.ToString()));

                if (versionObject == null)
                {
                    throw new ArgumentOutOfRangeException("platformVersion");
                }
                // A Version of None or null leaves vers null, so the path ends at the CCT folder
                // itself; text that isn't a valid version makes the Version constructor throw.
                if (versionObject.Version != null && !versionObject.Version.Equals("None"))
                {
                    vers = new Version(versionObject.Version);
                }
            }
            _logger.DebugFormat("fVersion {0}", vers);
            // The path is relative to the process's current directory, e.g. vers 11.5 gives
            // .\Extensions\Bin\CCT\11.5.
            string pathForTheTool = @".\Extensions\Bin\CCT\" + vers;
            _logger.DebugFormat("pathForTheTool {0}", pathForTheTool);
            CMDUtility cmdUt = new CMDUtility();
            var file = CCTTool;
            var output = "";
            var errOutput = "";
            _logger.DebugFormat("running {0} with arguments {1} ", file , args);
            var results = cmdUt.RunCommandLine(pathForTheTool, file, args, 10000, out output, out errOutput);
            _logger.DebugFormat("errorOutput {0}", errOutput);
            _logger.DebugFormat("output {0}", output);
            result = results;
            _logger.DebugFormat("CMD command result {0}",result);

            // A nonzero exit code or a false result from CMDUtility counts as failure.
            if (cmdUt.ExitCode != 0 || !results)
            {
                result = false;
            }

            // Those checks are in case that the tool returns a successful result but report another problem,
            // for example, if the PWR-FET is no on we must return false.
            if (!output.ToLower().Contains(BCLK_heci_Success_status.ToLower()) || output.Contains(BCLK_Failure_status))
            {
                // The success text is matched ignoring case and the failure text with case; in the
                // older format, a run passes only when the full zero HECI status line appears.
                result = false;
            }

            _logger.DebugFormat("result is {0}",(result ? "Success" : "Fail"));
            if (!result)
            {
                _logger.ErrorFormat("Error while running {0} , error details {1}", file, errOutput);
            }
            _logger.Debug("RunCCTTool() -- End");
            // Standard output is followed by error output, so callers that parse the text also
            // scan the error text, and a failed run still returns whatever was printed.
            return output + errOutput;
        }
        #endregion
    }
}
