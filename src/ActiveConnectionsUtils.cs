/*
 * Restarts network connections by asking netsh for the interface table, collecting the names of
 * rows marked Connected, and then running netsh to disable each of them and afterwards to enable
 * each of them. Every interface is disabled before any is re-enabled, so all of those connections
 * are down together between the two loops. A failure of a single command is logged and the loop
 * moves on to the next name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using log4net;
using log4net.Config;

namespace Utils
{
  public static class ActiveConnectionsUtils
    {
        static ILog _logger = LogManager.GetLogger(typeof(ActiveConnectionsUtils));
        /// <summary>
        /// The field and the CMD type share a name; in argument position CMD refers to this string.
        /// </summary>
        private static string CMD = "netsh.exe";
        private static string GetInterfaceNamesArgs = @"interface show interface";

  
        /// <summary>
        /// Returns an empty list when the netsh command does not report success.
        /// </summary>
        private static List<string> GetConnectedInterfaceName ()
        {
            using (CMD CmdLine = new CMD())
            {
                string stdOut, stdErr;

                List<string> InterfaceNameList = new List<string>(); 

                if (CmdLine.RunCommandLine(string.Empty,
                                          CMD,
                                          GetInterfaceNamesArgs,
                                          1500,
                                          out stdOut,
                                          out stdErr))
                {
                    using (StringReader Reader = new StringReader(stdOut))
                    {
                        string line = String.Empty;
                        while (Reader.Peek() != -1)
                        {
                            line = Reader.ReadLine();
                            // The match is case-sensitive on a capital C, so rows whose state
                            // reads Disconnected are not taken.
                            if (line.Contains("Connected"))
                            {
                                // The last piece after splitting on runs of five spaces is taken
                                // as the interface name; a blank last piece is skipped.
                                string[] AllElements = line.Split(new string[] { "     " }, StringSplitOptions.None);
                                string IntName = AllElements.LastOrDefault();
                                if (!string.IsNullOrWhiteSpace(IntName))
                                {
                                    InterfaceNameList.Add(IntName);
                                }
                            }   
                        }
                    }
                }

                return InterfaceNameList;
            }
        }

        /// <summary>
        /// Returns the result of the last RunCommandLine call that completed, which is an Enable
        /// call whenever an interface was found, and returns true when no interface is connected. A
        /// non-zero exit code is logged but does not change the return value.
        /// </summary>
        public static bool ActiveConnectionsRest()
        {
            bool Res = true;

            List<string> InterfaceNameList = GetConnectedInterfaceName();

            using (CMD CmdLine = new CMD())
            {
                string stdOut, stdErr;

                foreach (string IntName in InterfaceNameList)
                {
                    try
                    {

                        _logger.DebugFormat("running netsh interface set interface {0} Disable ", IntName);

                        // Double quotes are stripped from the name because the name is wrapped in
                        // quotes inside the argument.
                        Res = CmdLine.RunCommandLine(string.Empty,
                                          CMD,
                                          string.Format(@"interface set interface ""{0}"" Disable",
                                                    IntName.Replace("\"", string.Empty)),
                                          1500,
                                          out stdOut,
                                          out stdErr);


                        // A command counts as successful only when it returns true and its exit
                        // code is zero.
                        if ((Res) && (CmdLine.ExitCode == 0))
                        {
                            _logger.DebugFormat("result is Success ");
                        }
                        else
                        {
                            _logger.ErrorFormat("Error {0}", stdErr);
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.ErrorFormat("Error {0}", e.Message);
                    }
                }

                // Re-enables the same names in the same order once every disable has been
                // attempted.
                foreach (string IntName in InterfaceNameList)
                {
                    try
                    {

                        _logger.DebugFormat("running netsh interface set interface {0} Enable ", IntName);
                        Res = CmdLine.RunCommandLine(string.Empty,
                                          CMD,
                                          string.Format(@"interface set interface ""{0}"" Enable",
                                                     IntName.Replace("\"", string.Empty)),
                                          1500,
                                          out stdOut,
                                          out stdErr);


                        if ((Res) && (CmdLine.ExitCode == 0))
                        {
                            _logger.DebugFormat("result is Success");
                        }
                        else
                        {
                            _logger.ErrorFormat("Error {0}", stdErr);
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.ErrorFormat("Error {0}", e.Message);
                    }

                }
            }

            return Res;
        }
    }
}
