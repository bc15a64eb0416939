/*
 * Loads a parameters configuration of test blocks once, through a lazily created singleton, and
 * answers whether a parameter may be written to the log. The private constructor reads the XML
 * file named by AppConfig, leaving an empty TestBlocks when the file is absent. It rejects files
 * that define the same Name and Plugin pair twice. IncludeParameterInLog then checks the loaded
 * blocks' hidden parameter lists.
 */
using log4net;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Utils.Configuration;

namespace Utils.ParametersConfiguration
{
    public class ParametersConfigManager
    {
        private static readonly ILog _debugLog = LogManager.GetLogger(typeof(ParametersConfigManager));

        private static ParametersConfigManager _singleton;
        private static readonly object _lock = new object();

        private ParametersConfigInfo.TestBlocks testBlocks;

        public static ParametersConfigManager Instance
        {
            get
            {
                // The outer test skips the lock once the instance exists. If the constructor
                // throws, _singleton stays null and the next access tries the load again.
                if (_singleton == null)
                {
                    lock (_lock)
                    {
                        if (_singleton == null)
                        {
                            _singleton = new ParametersConfigManager();
                        }
                    }
                }
                return _singleton;
            }
        }

        private ParametersConfigManager()
        {
            LoadParametersConfiguration();
        }

        private void LoadParametersConfiguration()
        {
            testBlocks = new ParametersConfigInfo.TestBlocks();
            if (File.Exists(AppConfig.ParametersConfigurationXML))
            {
                testBlocks = XmlUtils.Deserialize<ParametersConfigInfo.TestBlocks>(AppConfig.ParametersConfigurationXML, null);
                var duplicates = CheckDuplicates();
                if (duplicates.Length>0)
                    throw new Exception(string.Format("There are duplicate definitions for TestBlocks: \n{0} in the parameters configuration file! ({1})"
                        ,duplicates,AppConfig.ParametersConfigurationXML));
            }           
        }

        private string CheckDuplicates()
        {
            var sb = new StringBuilder();
            // Pairs are compared exactly, so names that differ only in case are not duplicates.
            var Grouped = testBlocks.TestBlock.GroupBy(tb => new { tb.Name, tb.Plugin }).Where(gtb => gtb.Count() > 1);

            foreach(var testblock in Grouped)
            {
                sb.AppendLine(String.Format("\"{0}, {1}\"", testblock.Key.Name, testblock.Key.Plugin));
            }
            return sb.ToString();
        }

        public bool IncludeParameterInLog(string parameterName, string testBlock, string plugin)
        {
            // Returns false when a block hides the name for this test block and plugin, for test
            // block "any" with this plugin, or for "any" and "any", all compared
            // case-insensitively. For example, a block named any with plugin Wifi that hides
            // Password makes (password, T1, wifi) false. The == true turns a null TestBlock list
            // into true.
            return !(testBlocks.TestBlock?.Any(tb => tb.Name.ToLower().Equals(testBlock.ToLower()) && tb.Plugin.ToLower().Equals(plugin.ToLower())
                                         && tb.HiddenParameters != null && tb.HiddenParameters.HiddenParameter.Any(hp => hp.Name.ToLower().Equals(parameterName.ToLower()))
            || tb.Name.ToLower().Equals("any") && tb.Plugin.ToLower().Equals(plugin.ToLower()) && tb.HiddenParameters != null && tb.HiddenParameters.HiddenParameter.Any(hp => hp.Name.ToLower().Equals(parameterName.ToLower()))
                || tb.Name.ToLower().Equals("any") && tb.Plugin.ToLower().Equals("any") && tb.HiddenParameters != null
                                                    && tb.HiddenParameters.HiddenParameter.Any(hp => hp.Name.ToLower().Equals(parameterName.ToLower()))) == true);
        }
    }
}
