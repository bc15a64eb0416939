/*
 * Sends a Wake-on-LAN magic packet. A MAC string is turned into six bytes, a payload of six 0xFF
 * bytes and then sixteen copies of the MAC is built (6 + 6 × 16 = 102 bytes), and it is sent as
 * one UDP datagram to the configured broadcast address on port 9. The MAC bytes, payload and
 * endpoint sit in static fields that every call overwrites, so all callers share them.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Globalization;
using System.Text.RegularExpressions;
using log4net;

namespace Utils
{
    public static class Magician
    {

        #region Private members
        private const int HEADER = 6;
        private const int BYTE_LENGTH = 6;
        private const int MAGIC_PACKET_LENGTH = 16;
        private const int MAGIC_PORT = 9;
        /// <summary>
        /// Parsed once during type initialization; an unparsable configured address makes the first
        /// use of the class fail with a TypeInitializationException.
        /// </summary>
        private static IPAddress broadcastAddr = IPAddress.Parse(Configuration.AppConfig.WakeOnLanAddress);
        private static IPEndPoint endPoint = null;
        private static byte[] macAddr = null;
        private static byte[] packetPayload = null;

        #endregion Private members


        private static ILog _logger = LogManager.GetLogger(typeof(Magician));
        #region Public methods

        public static bool WakeSystem(string macAddress)
        {
            int bytes;
            bool returnCode = false;

            // Parsing errors from Mac2Byte happen before the try block, so they reach the caller
            // as exceptions rather than a false result.
            macAddr = Mac2Byte(macAddress);
            packetPayload = CreatePayload(macAddr);

            endPoint = new IPEndPoint(broadcastAddr, MAGIC_PORT);

            using (Socket socket = new Socket(endPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
            {
                try
                {
                    socket.EnableBroadcast = true;
                    // Connecting a UDP socket only fixes the default destination for Send; no
                    // handshake takes place.
                    socket.Connect(endPoint);
                    bytes = socket.Send(packetPayload, 0, packetPayload.Length, SocketFlags.None);
                    _logger.DebugFormat(String.Format("Magic Packet Length ={0}, Bytes Send = {1}", packetPayload.Length,bytes));

                    // True only when all 102 bytes went out in the single send.
                    if (bytes == packetPayload.Length)
                    { 
                        returnCode = true;
                    }
                    return returnCode;
                }
                catch (SocketException socketExp)
                {
                    // Only SocketException becomes false; other exceptions propagate to the
                    // caller.
                    _logger.DebugFormat("Socket Error " + socketExp.Message);
                    return false;
                }
                finally
                {
                    socket.Close();
                }
            }
        }

        #endregion Public methods

        #region Private methods

        public static byte[] Mac2Byte(string strMacAddress)
        {
            byte[] buffer = new byte[BYTE_LENGTH];
            string temp;

			if (String.IsNullOrEmpty(strMacAddress))
			{
				throw new ArgumentNullException("strMacAddress", "Invalid Mac Address argument.");
			}

			// Every non-hex character is removed, so any separators, and even stray letters such
			// as 'G', vanish before the length check.
			strMacAddress = Regex.Replace(strMacAddress, "[^0-9A-Fa-f]", "");

            // Exactly 12 hex digits must remain, one pair per byte.
            if (strMacAddress.Length != 12)
            {
                throw new ArgumentException("Mac Adress must be " + 12.ToString() + " digits of 0-9, A-F, a-f characters in length.");
            }

            for (int i = 0; i < buffer.Length; i++)
            {
                // Byte i comes from digits 2i and 2i+1, so digits 4 and 5 form byte 2.
                temp = String.Format("{0}{1}", strMacAddress[i * 2].ToString(), strMacAddress[i * 2 + 1].ToString());
                buffer[i] = byte.Parse(temp, NumberStyles.HexNumber);
            }

            return buffer;
        }

        private static byte[] CreatePayload(byte[] macAddress)
        {
            // 6 + 6 × 16 gives the 102-byte payload.
            byte[] payload = new byte[HEADER + BYTE_LENGTH * MAGIC_PACKET_LENGTH];

            if (macAddress == null)
            {
                throw new NullReferenceException("Invalid Mac Address argument.");
            }

            for (int i = 0; i < HEADER; i++)
            {
                payload[i] = 0xFF;
            }

            for (int i = 0; i < MAGIC_PACKET_LENGTH; i++)
            {
                for (int j = 0; j < BYTE_LENGTH; j++)
                {
                    // Copy i, byte j lands at i × 6 + j + 6; copy 2, byte 1 goes to index 19.
                    payload[i * BYTE_LENGTH + j + HEADER] = macAddress[j];
                }
            }

            return payload;
        }
        #endregion Private methods

    }
}
