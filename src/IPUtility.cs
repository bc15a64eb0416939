/*
 * Decides whether an address string should be rejected as a usable IPv4 host address.
 * IsInvalidIPAddress rejects empty text, text ending in ".255", text that does not parse and every
 * non-IPv4 address. It then tests the parsed bytes against a fixed list of CIDR ranges through
 * isIPInRange. isIPInRange builds a network mask from the prefix length, ANDs it with the address
 * bytes and compares the result with the range's base address. ShiftRight and ConvertToByteArray
 * build that mask only for IPv6 ranges.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Utils
{
    public static class IPUtility
    {

        public static bool IsInvalidIPAddress(string ipAddress)
        {
            if (string.IsNullOrEmpty(ipAddress) || ipAddress.EndsWith(".255"))
            {
                return true;
            }

            IPAddress address = null;
            if (IPAddress.TryParse(ipAddress, out address))
            {
                byte[] ip = address.GetAddressBytes();

                //if ip address type is IpV6 -> return true
                if (address.AddressFamily != AddressFamily.InterNetwork) { return true; }

                //IPv4 Reserved Ranges
                //Reserved Range: 0.0.0.0/8
                //StartIP:        0.0.0.0
                //EndIP:          0.255.255.255

                if (isIPInRange(ip, "0.0.0.0/8")) { return true; }

                //Reserved Range: 100.64.0.0/10
                //StartIP:        100.64.0.0
                //EndIP:          100.127.255.255
                if (isIPInRange(ip, "100.64.0.0/10")) { return true; }

                //Reserved Range: 169.254.0.0/16
                //StartIP:        169.254.0.0
                //EndIP:          169.254.255.255
                if (isIPInRange(ip, "169.254.0.0/16")) { return true; }

                // /29 // For big networks that need /29 to use dhcp
                if (isIPInRange(ip, "192.0.0.0/29")) { return true; }

                //Reserved Range: 192.0.2.0/24
                //StartIP:        192.0.2.0
                //EndIP:          192.0.2.255
                if (isIPInRange(ip, "192.0.2.0/24")) { return true; }

                //Reserved Range: 192.88.99.0/24
                //StartIP:        192.88.99.0
                //EndIP:          192.88.99.255
                if (isIPInRange(ip, "192.88.99.0/24")) { return true; }

                //Reserved Range: 198.18.0.0/15
                //StartIP:        198.18.0.0
                //EndIP:          198.19.255.255
                if (isIPInRange(ip, "198.18.0.0/15")) { return true; }

                //Reserved Range: 198.51.100.0/24
                //StartIP:        198.51.100.0
                //EndIP:          198.51.100.255
                if (isIPInRange(ip, "198.51.100.0/24")) { return true; }

                //Reserved Range: 203.0.113.0/24
                //StartIP:        203.0.113.0
                //EndIP:          203.0.113.255
                if (isIPInRange(ip, "203.0.113.0/24")) { return true; }

                // A /4 mask keeps the top four bits, 0xF0, so 224 (0xE0) matches first octets 224
                // through 239.
                if (isIPInRange(ip, "224.0.0.0/4")) { return true; }

                //Reserved Range: 240.0.0.0/4
                //StartIP:        240.0.0.0
                //EndIP:          255.255.255.254
                if (isIPInRange(ip, "240.0.0.0/4")) { return true; }

                //Reserved Range: 255.255.255.255/32
                //StartIP:        255.255.255.255
                //EndIP:          255.255.255.255
                if (isIPInRange(ip, "255.255.255.255/32")) { return true; }

                return false;
            }
            return true;
        }
        static bool isIPInRange(byte[] ipAddressBytes, string reservedIpAddress)
        {
            if (string.IsNullOrEmpty(reservedIpAddress))
                return false;

            if (ipAddressBytes == null)
                return false;

            // The range must have the form "address/prefix". Text that splits into anything other
            // than two parts is reported as not in range.
            string[] items = reservedIpAddress.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length != 2)
                return false;

            string resIp = items[0];
            IPAddress resIpAddress = null;

            if (!IPAddress.TryParse(resIp, out resIpAddress))
                return false;

            byte[] resIpBytes = resIpAddress.GetAddressBytes();

            int shiftLenBits = 0;
            // A prefix that is not a number becomes 0.
            if (!int.TryParse(items[1], out shiftLenBits))
                shiftLenBits = 0;

            byte[] rangeBytes = null;
            if (resIpAddress.AddressFamily == AddressFamily.InterNetwork)
            {
                // For /10, UInt32.MaxValue >> 10 is 0x003FFFFF and its complement is 0xFFC00000.
                // BitConverter gives little-endian bytes on usual hardware, and Reverse turns them
                // into FF C0 00 00, the same network order as the address bytes.
                rangeBytes = BitConverter.GetBytes(~((UInt32.MaxValue) >> shiftLenBits)).Reverse().ToArray();
            }
            else if (resIpAddress.AddressFamily == AddressFamily.InterNetworkV6)
            {
                BitArray bits = new BitArray(128, false);
                ShiftRight(bits, shiftLenBits, true);

                rangeBytes = ConvertToByteArray(bits).Reverse().ToArray();
            }
            bool isInRange = true;
            for (int i = 0; i < resIpBytes.Length; ++i)
                isInRange &= (byte)(ipAddressBytes[i] & rangeBytes[i]) == resIpBytes[i];

            return isInRange;
        }
        /// <summary>
        /// Moves each bit down by shiftN places and fills the top shiftN positions with fillValue.
        /// On the all-false array used above, this sets only the last shiftN bits.
        /// </summary>
        private static void ShiftRight(BitArray bitArray, int shiftN, bool fillValue)
        {
            for (int i = shiftN; i < bitArray.Count; ++i)
                bitArray[i - shiftN] = bitArray[i];

            for (int i = bitArray.Count - shiftN; i < bitArray.Count; ++i)
                bitArray[i] = fillValue;
        }
        private static byte[] ConvertToByteArray(BitArray bitArray)
        {
            // Rounds up to whole bytes, so 128 bits give 16. Bit i lands in byte i/8 at position
            // i%8, lowest bit first.
            byte[] bytesArray = new byte[(bitArray.Length + 7) / 8];

            int nCurrByte = 0;
            int nCurrBit = 0;
            for (var i = 0; i < bitArray.Length; i++)
            {
                if (bitArray[i])
                {
                    bytesArray[nCurrByte] |= (byte)(1 << nCurrBit);
                }

                nCurrBit++;
                if (nCurrBit == 8)
                {
                    nCurrBit = 0;
                    nCurrByte++;
                }
            }

            return bytesArray;
        }
    }
}
