/*
 * Kills the processes whose parent id equals a given pid and, on request, that process itself.
 * killProcess walks every running process and asks WMI through GetParentProcess for its parent id.
 * Children whose product name matches a fixed list are skipped; the rest are killed. Only direct
 * children are matched, and a child's own children are not looked up.
 */
using log4net;
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Windows.Forms;

namespace Utils
{
    public static class ProcessManagment
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Kill process and all subprocceses 
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static bool killProcess(int pid, bool KillParent)
        {
            bool killIt = true;
            try
            {

                // Each process costs one WMI query here, so the loop's time grows with the number
                // of running processes.
                foreach (Process p2 in Process.GetProcesses())
                {
                    try
                    {
                        if (GetParentProcess(p2.Id) == pid)
                        {
                            killIt = true;
                            // Reading MainModule throws for processes this one cannot open.
                            if (!String.IsNullOrEmpty(p2.MainModule.FileVersionInfo.ProductName))
                            {
                                // "reader" and "putty" are matched against the lowercased name,
                                // while the other entries are matched with their exact case.
                                if (p2.MainModule.FileVersionInfo.ProductName.ToLower().Contains("reader") ||
                                    p2.MainModule.FileVersionInfo.ProductName.ToLower().Contains("putty") ||
                                     p2.MainModule.FileVersionInfo.ProductName.Contains("MPSNotification") ||
                                     p2.MainModule.FileVersionInfo.ProductName.Contains("PETSCommandLine") ||
                                     p2.MainModule.FileVersionInfo.ProductName.Contains("Intel(R) Management Presence Server") ||
                                     p2.MainModule.FileVersionInfo.ProductName.Contains("stunnel") ||
                                     p2.MainModule.FileVersionInfo.ProductName.Contains("httpd") ||
                                     p2.MainModule.FileVersionInfo.ProductName.Contains("VNCViewer")) //user may harm eam health...avoid killing these processes
                                {
                                    killIt = false;
                                }
                            }

                            if (killIt)
                            {
                                p2.Kill();
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        // A process that has exited since the listing, or that this one cannot
                        // open, is passed over; the other children and the parent are still killed.
                        _logger.Error(ex.ToString());
                    }
                }
                // The parent is killed only after its children have been handled.
                if (KillParent)
                {
                    using (Process myprocess = Process.GetProcessById(pid))
                    {
                        myprocess.Kill();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
            }
            // False comes only from a failure outside the per-child handler. Examples are the
            // process listing failing, or GetProcessById throwing ArgumentException because pid is
            // no longer running.
            return false;
        }

        /// <summary>
        /// Get parnet process id
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public static int GetParentProcess(int Id)
        {
            int parentPid = 0;
            // The WQL object path selects the process by its handle, which is its pid. Get throws
            // when no such process exists, and a null ParentProcessId converts to 0.
            using (ManagementObject mo = new ManagementObject("win32_process.handle='" + Id + "'"))
            {
                mo.Get();
                parentPid = Convert.ToInt32(mo["ParentProcessId"]);
            }

            return parentPid;
        }
    }
}
