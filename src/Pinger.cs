using System;
using System.Net.NetworkInformation;

namespace Utils
{
	/// <summary>
	/// This class is a static class used to provide ping capabilities
	/// </summary>
	public static class Pinger
	{
        /// <summary>
        /// the destination which was asked to be pinged
        /// </summary>
        public enum PingDestination
        {
            /// <summary>
            /// ANY accepts any successful reply; the others also test the reply's TTL.
            /// </summary>
            ANY,
            HOST_OS,
            ME,
            HOST_Android_OS
        }

		/// <summary>
		/// The function pings a host name
		/// </summary>
		/// <param name="hostName">the host name to send the ping to</param>
		/// <returns>whether the ping succeeded</returns>
		public static bool SendPing(string hostName)
		{
		    PingReply reply;
		    return SendPing(hostName, PingDestination.ANY, out reply);
        }

	    /// <summary>
	    /// The function pings a host name
	    /// </summary>
	    /// <param name="hostName">the host name to send the ping to</param>
	    /// <param name="dest">the OS which will be pinged</param>
	    /// <returns>whether the ping succeeded</returns>
		public static bool SendPing(string hostName, PingDestination dest)
		{
		    PingReply reply;
		    return SendPing(hostName, dest, out reply);
        }

	    /// <summary>
	    /// The function pings a host name
	    /// </summary>
	    /// <param name="hostName">the host name to send the ping to</param>
	    /// <param name="dest">the OS which will be pinged</param>
	    /// <param name="timeout">the max time in miliSec to wait for a responce</param>
	    /// <returns>whether the ping succeeded</returns>
		public static bool SendPing(string hostName, PingDestination dest, int timeout)
		{
		    PingReply reply;
		    return SendPing(hostName, dest, out reply, timeout);
        }

        /// <summary>
        /// The function pings a host name
        /// </summary>
        /// <param name="hostName">the host name to send the ping to</param>
        /// <param name="reply">the reply from the ping</param>
        /// <returns>whether the ping succeeded</returns>
	    public static bool SendPing(string hostName, out PingReply reply)
	    {
            return SendPing(hostName, PingDestination.ANY, out reply);
	    }

	    /// <summary>
        /// The function pings a host name
        /// </summary>
        /// <param name="hostName">the host name to send the ping to</param>
        /// <param name="dest">the OS which will be pinged</param>
        /// <param name="reply">the reply from the ping</param>
        /// <param name="timeout">the max time in miliSec to wait for a responce</param>
        /// <returns>whether the ping succeeded</returns>
	    public static bool SendPing(string hostName, PingDestination dest, out PingReply reply, int? timeout = null)
	    {
	        // Whitespace-only names count as missing; the name is trimmed before it is sent.
	        if (string.IsNullOrWhiteSpace(hostName))
	            throw new ArgumentNullException("hostName");

			using (Ping pingSend = new Ping())
			{
                // Any send failure, such as an unresolvable name, returns false with a null reply
                // instead of throwing.
                try
                {
                    hostName = hostName.Trim();
                    if (!timeout.HasValue)
                    {
                        reply = pingSend.Send(hostName);
                    }
                    else
                    {
                        reply = pingSend.Send(hostName, timeout.Value);
                    }
                }
                catch
                {
                    reply = null;
                    return false;
                }
			}
            if (reply.Status == IPStatus.Success)
            {
                if (dest == PingDestination.ANY)
                    return true;

                // TTL bands: exactly 64 for HOST_Android_OS, 121-129 for HOST_OS, 251-255 for ME.
                // A reply whose TTL falls outside the band for its destination fails, even though
                // the host answered.
                // An IPv6 reply has no options, and so no TTL that matches a band.
                int ttl = reply.Options?.Ttl ?? 0;
                if (dest == PingDestination.HOST_Android_OS)
                    return ttl == 64;

                if ((dest == PingDestination.HOST_OS && ttl > 120 && ttl < 130) ||
                    (dest == PingDestination.ME && ttl > 250 && ttl <= 255))
                    return true;

                return false;
            }
            return false;
	    }
	}
}
