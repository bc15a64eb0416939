using log4net;
using System;

using System.Diagnostics;


namespace Utils
{
    /// <summary>
    /// A routine for getting the amount of memory used by the current process
    /// expressed in various ways.
    /// </summary>
    public class MemoryUtils
    {
        /// <summary>
        /// The process object is taken once at construction; every getter refreshes it first.
        /// </summary>
        private Process CurrentProcess;
        /// <summary>
        /// Holds only the value read by the most recent getter; each call overwrites it.
        /// </summary>
        private long TotalBytesOfMemoryUsed;

        public MemoryUtils()
        {
            CurrentProcess = Process.GetCurrentProcess();
        }


        /// <summary>
        /// Gets the total amount of private memory, in megabytes, that has been
        /// dedicated to the current process.
        /// </summary>
        public string GetPrivateWorkingSet()
        {
            CurrentProcess.Refresh();
            TotalBytesOfMemoryUsed = CurrentProcess.PrivateMemorySize64;
            // Bytes are divided by 1024 twice and rounded to two decimals, e.g. 52428800 gives "50
            // MB". ToString uses the current culture, so the decimal separator may be a comma.
            return Math.Round((TotalBytesOfMemoryUsed / 1024.0 / 1024.0), 2).ToString() + " MB";
        }

        /// <summary>
        /// Gets the maximum amount of physical memory, in megabytes, ever allocated to the 
        /// current process.
        /// </summary>
        public string GetPeakWorkingSet()
        {
            CurrentProcess.Refresh();
            TotalBytesOfMemoryUsed = CurrentProcess.PeakWorkingSet64;
            return Math.Round((TotalBytesOfMemoryUsed / 1024.0 / 1024.0), 2).ToString() + " MB";
        }

        /// <summary>
        /// Gets the amount of physical memory, in megabytes, allocated for the current process.
        /// </summary>
        public string GetWorkingSet()
        {
            CurrentProcess.Refresh();
            TotalBytesOfMemoryUsed = CurrentProcess.WorkingSet64;
            return Math.Round((TotalBytesOfMemoryUsed / 1024.0 / 1024.0), 2).ToString() + " MB";
        }
    }
}
