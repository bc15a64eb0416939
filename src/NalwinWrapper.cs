using System;
using Utils.ResultsLog;
using NALWIN;

namespace Utils
{
	public class NalwinWrapper 
	{
        /// <summary>
        /// Throws with the NAL status description on failure, so the result is always true when it
        /// returns.
        /// </summary>
        static public bool Initialize()
        {
            // Initialize NAL library
            uint nalStatus = Initialization.InitializeOs();
            if (nalStatus != StatusCodes.SUCCESS)
            {
                throw new Exception(string.Format("The following error was returned from the NAL library: [{0}].", StatusCodes.GetStatusCodeDescription(nalStatus)));
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// As above, also logging success when a logger is given; the logger is never reassigned.
        /// </summary>
        static public bool Initialize(ref IResultLogger logger)
        {
            // Initialize NAL library
            uint nalStatus = Initialization.InitializeOs();
            if (nalStatus == StatusCodes.SUCCESS)
            {
                if (logger != null)
                {
                    logger.LogActionAndResult("initializing Nalwin", "Succeeded");
                }
            }
            else
            {
                throw new Exception(string.Format("The following error was returned from the NAL library: [{0}].", StatusCodes.GetStatusCodeDescription(nalStatus)));
            }

            return true;
        }

        /// <summary>
        /// Releases what Initialize took from the NAL library.
        /// </summary>
        static public void Exit()
        {
            Initialization.ExitOs();
        }
    
	}
}
