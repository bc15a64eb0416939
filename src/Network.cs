/*
 * Network helpers: the local IPv4 addresses from DNS resolution of the host's own name, and a
 * nested MacAddress type. MacAddress holds six raw bytes, parses and prints them as text, and
 * resolves an IPv4 address to a MAC through the Win32 SendARP call.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Utils
{
    public static class Network
    {
        #region Win32 API
		/// <summary>
		/// Binds SendARP from iphlpapi.dll under its exact exported name.
		/// </summary>
		[DllImport("iphlpapi.dll", ExactSpelling = true)]
		static extern int SendARP(int DestIP, int SrcIP, byte[] pMacAddr, ref uint PhyAddrLen);
		#endregion Win32 API

        #region Public methods
        public static ArrayList GetLocalIPs()
        {
            IPAddress[] hostAddresses = null;
            ArrayList IPs = new ArrayList();
            // Resolves the machine's own host name, so the list reflects DNS results rather than
            // enumerating network adapters.
            hostAddresses = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            if (hostAddresses != null)
            {
                for (int i = 0; i < hostAddresses.Length; i++)
                {
                    // Only IPv4 entries are kept; the ArrayList holds IPAddress objects.
                    if (hostAddresses[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        IPs.Add(hostAddresses[i]);
                    }
                }
            }
            return IPs;
        }
        #endregion

        public class MacAddress
        {
            #region Properties

            /// <summary>
            /// The constructor stores the given array itself, so later changes the caller makes to
            /// that array show here.
            /// </summary>
            public Byte[] Address { get; private set; }

            #endregion Properties

            public MacAddress(byte[] addr)
            {
                this.Address = addr;
            }

            #region Public methods

            public static MacAddress Parse(string addr)
            {
                if (String.IsNullOrEmpty(addr)) throw new ArgumentException("Invalid Mac Address", addr);

                // Colons and dashes may be mixed, but there must be exactly six parts.
                string[] parts = addr.Split(new char[] { ':', '-' });
                if (parts.Length != 6) throw new ArgumentException("Invalid Mac Address", addr);

                byte[] retVal = new byte[parts.Length];
                for (int index = 0; index < parts.Length; index++)
                {
                    // Each part is hex; "1" becomes 0x01, an empty part throws FormatException,
                    // and "123" overflows a byte and throws OverflowException.
                    retVal[index] = Byte.Parse(parts[index], NumberStyles.HexNumber);
                }

                return new MacAddress(retVal);
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in this.Address)
                {
                    // Each byte becomes two uppercase hex digits and a dash, and the trailing dash
                    // is removed afterwards, for example "0A-1B-...".
                    sb.AppendFormat("{0:X2}-", b);
                }
                sb.Remove(sb.Length - 1, 1);

                return sb.ToString();
            }

            public static MacAddress GetMacFromIP(IPAddress ip)
            {
                if (ip == null)
                {
                    throw new NullReferenceException("IP Address can't be null");
                }

                if (ip.AddressFamily != AddressFamily.InterNetwork)
                {
                    throw new Exception("IP Address must be IPv4");
                }

                // BitConverter reinterprets the network-order bytes without swapping them, so the
                // int keeps them in network order in memory, the form SendARP reads.
                int intAddress = BitConverter.ToInt32(ip.GetAddressBytes(), 0);

                byte[] buffer = new byte[6];
                uint bufferLength = (uint)buffer.Length;

                // A source address of 0 lets the system pick the interface. A nonzero return code
                // means the ARP lookup failed.
                int retValue = SendARP(intAddress, 0, buffer, ref bufferLength);
                if (retValue != 0)
                {
                    throw new Exception("Unable to send ARP to get MAC address");
                }

                return new MacAddress(buffer);
            }
            #endregion Public methods
        }
    }
}
