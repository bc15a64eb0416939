using log4net;
using System;
using System.Management;
using System.Windows.Forms;

namespace Utils
{
    /// <summary>
    /// Static helpers that run the firmware-info command-line tool and hand back its raw text
    /// output.
    /// </summary>
    public static class MeInfoUtils
    {
        private static readonly ILog _debugLog = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Getting MEInfo value based on args
        /// </summary>
        /// <param name="fieldName">MEInfo feature name</param>
        /// <returns></returns>
        public static string GetMeInfoField(string fieldName, string meInfoPath, string commnad, bool osBits64)
        {
            // Null, empty or whitespace-only field names are rejected before any process is
            // started.
            if (string.IsNullOrWhiteSpace(fieldName))
            {
                throw new ArgumentNullException("fieldName");
            }

            //cleaning string end of the string like : -> -feat "provisioning mode". 
            // the suffix colon char will interupt to read correct the feild value.
            string args = $"-feat \"{fieldName.Replace(":", "").Replace("\"", "")}\"";

            // Colons and double quotes are stripped so the name stays one quoted argument, e.g.
            // "Provisioning Mode:" becomes -feat "Provisioning Mode".
            _debugLog.DebugFormat("Starting GetMeInfoField(),fieldName={0}, meInfoFullPath={1},osBits64 ={2}, args={3}",
                                    fieldName,
                                    meInfoPath,
                                    osBits64,
                                    args);


            // An empty result can mean a failed run, an unsupported platform or a blank field;
            // callers cannot tell these apart.
            string ret = RunMeInfoExecutable(meInfoPath, commnad, args);
            _debugLog.DebugFormat("Field Value is {0}",
                            ret);
            return ret;
        }

        /// <summary>
        /// This function start CIMT MeiInfo tool 
        /// </summary>
        /// <param name="meInfoPath"> MEInfoTool path</param>
        /// <param name="args">  arguments to MeInfo tool one of the following:-fw,-ver,-fwver,-bup,-opt,-sps,-l </param>
        /// <returns>return output from -r</returns>
        public static string RunMeInfoExecutable(string meInfoPath, string Commnad, string args, int timeout = 20000)
        {
            using (var cmd = new CMD())
            {
                _debugLog.DebugFormat("runMeInfoExecutable {0} {1} {2}  ",
                meInfoPath,
                Commnad,
                 args);
                string output, err;
                bool res = cmd.RunCommandLine(meInfoPath, Commnad, args, timeout, out output, out err);
                // A negative exit code or a failed run gives an empty string rather than an
                // exception.
                if (cmd.ExitCode < 0 || !res)
                {
                    return "";
                }

                // Both streams are searched because the unsupported-platform text may be written
                // to either one.
                if ((output + err).Contains("Unknown or unsupported hardware platform"))
                {
                    return "";
                }

                // Standard output and error are joined with no separator between them.
                return output + err;
            }
        }
    }
}
