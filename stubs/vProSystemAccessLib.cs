// Stand-in for the maker's vProSystemAccessLib: the ME reached over HECI, PCI configuration
// space, physical memory and the SPI flash of a machine. The device is plain state held in
// memory, set by the caller; every answer is read from that state.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using APSCommon.General;
using vProSystemAccessLib.AMTHIMessages;
using vProSystemAccessLib.FWUMessages;

namespace vProSystemAccessLib.FWUMessages
{
    [Serializable]
    public struct FWU_GET_INFO_MSG_REPLY
    {
        public ushort MajorVersion;
        public ushort MinorVersion;
        public ushort HotfixVersion;
        public ushort BuildVersion;
    }
}

namespace vProSystemAccessLib.AMTHIMessages
{
    [Serializable]
    public struct GET_CONFIGURATION_INFO_RESPONSE
    {
        public byte ProvisioningState;
        public uint CurrentControlMode;
    }

    [Serializable]
    public struct GET_CONTROL_MODE_RESPONSE
    {
        public uint ControlMode;
    }

    public struct FQDN_BUFFER
    {
        public byte[] Buffer;
    }

    public struct CS_GET_FQDN_RESPONSE
    {
        public FQDN_BUFFER FQDN;
    }
}

namespace vProSystemAccessLib
{
    /// <summary>
    /// The ME's host interface. A request fails as HECI does when no ME answers (MePresent false).
    /// </summary>
    public static class HeciHostIF
    {
        public static bool MePresent { get; set; } = true;
        public static GET_CONFIGURATION_INFO_RESPONSE ConfigurationInfo { get; set; }
        public static GET_CONTROL_MODE_RESPONSE ControlMode { get; set; }
        public static FWU_GET_INFO_MSG_REPLY InfoMsgReply { get; set; }
        public static string Fqdn { get; set; } = string.Empty;

        public static GET_CONFIGURATION_INFO_RESPONSE GetConfigurationInfo()
        {
            CheckMe();
            return ConfigurationInfo;
        }

        public static GET_CONTROL_MODE_RESPONSE GetControlMode()
        {
            CheckMe();
            return ControlMode;
        }

        public static FWU_GET_INFO_MSG_REPLY FWU_GetInfoMsgReply()
        {
            CheckMe();
            return InfoMsgReply;
        }

        public static CS_GET_FQDN_RESPONSE CS_GetFQDN()
        {
            CheckMe();
            return new CS_GET_FQDN_RESPONSE { FQDN = new FQDN_BUFFER { Buffer = System.Text.Encoding.ASCII.GetBytes(Fqdn) } };
        }

        private static void CheckMe()
        {
            if (!MePresent)
            {
                throw new InvalidOperationException("No answer from the ME over HECI");
            }
        }
    }

    /// <summary>
    /// PCI configuration space: dwords by bus, device, function and dword index; unset ones read
    /// as 0xFFFFFFFF, as an absent device does.
    /// </summary>
    public static class PciConfigSpace
    {
        private static readonly Dictionary<Tuple<uint, uint, uint, uint>, uint> _space = new Dictionary<Tuple<uint, uint, uint, uint>, uint>();

        public static uint Read(uint bus, uint device, uint function, uint dwordIndex)
        {
            lock (_space)
            {
                uint value;
                return _space.TryGetValue(Tuple.Create(bus, device, function, dwordIndex), out value) ? value : 0xFFFFFFFF;
            }
        }

        public static void Write(uint bus, uint device, uint function, uint dwordIndex, uint value)
        {
            lock (_space)
            {
                _space[Tuple.Create(bus, device, function, dwordIndex)] = value;
            }
        }
    }

    /// <summary>
    /// Physical memory, byte by byte; unset bytes read as zero.
    /// </summary>
    public static class KernelMemorySpace
    {
        private static readonly Dictionary<ulong, byte> _memory = new Dictionary<ulong, byte>();

        public static void ReadProtectedPhysicalMemory(IntPtr buffer, ulong address, uint length)
        {
            byte[] bytes = new byte[length];
            lock (_memory)
            {
                for (uint i = 0; i < length; i++)
                {
                    byte value;
                    _memory.TryGetValue(address + i, out value);
                    bytes[i] = value;
                }
            }
            Marshal.Copy(bytes, 0, buffer, (int)length);
        }

        public static void WritePhysicalMemory(ulong address, byte[] bytes)
        {
            lock (_memory)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    _memory[address + (ulong)i] = bytes[i];
                }
            }
        }
    }

    public static class PointerStructureManager
    {
        public static T GetValueFromPointer<T>(IntPtr pointer)
        {
            return (T)Marshal.PtrToStructure(pointer, typeof(T));
        }
    }

    public static class Utility
    {
        /// <summary>
        /// The length bits of value from bit start up, value being width bits wide.
        /// </summary>
        public static ulong GetBitField(ulong value, uint start, uint length, uint width)
        {
            if (width > 64 || length == 0 || start + length > width)
            {
                throw new ArgumentOutOfRangeException("length", string.Format("Bits {0}..{1} are outside a {2}-bit value", start, start + length - 1, width));
            }
            ulong mask = length == 64 ? ulong.MaxValue : (1UL << (int)length) - 1;
            return (value >> (int)start) & mask;
        }
    }

    public static class PchSpiFlash
    {
        public static PlatformVersion PlatformVersion { get; set; } = PlatformVersion.NONE;
    }
}
