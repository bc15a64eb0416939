/*
 * Works out which sleep states (S3, S4, S5) a platform has enabled by reading hardware register
 * bits and, for notebooks, whether they apply on AC, DC or both. GetPowerSettings looks up hex
 * settings by platform name. It then reads an AC and a DC bit for each state, using either a
 * memory-mapped base plus offset (ReadFromMemory) or a base address taken from PCI configuration
 * space (GetBitValue). Both readers wrap their work in NalwinWrapper.Initialize and Exit, and free
 * an unmanaged buffer in finally. The six bits are folded into a LowPowerPolicy result and an out
 * PowerSource.
 */
using Utils.DataStruct;
using System;
using System.Globalization;
using System.Linq;
using System.Management;
using vProSystemAccessLib;
using PowerDataStructure;
using PetsPowerDataStructure;

namespace Utils.MeInfo
{
    [Serializable()]
    public class SUTInfoEntity
    {
        /// <summary>
        /// Log
        /// </summary>
        private static readonly log4net.ILog _debugLog = log4net.LogManager.GetLogger(typeof(SUTInfoEntity));
        /// <summary>
        /// Clears the low 12 bits of a PCI configuration value, rounding it down to a multiple of
        /// 0x1000 before GetBitValue adds the state offset.
        /// </summary>
        private const uint MASK = 0xFFFFF000;

        /// <summary>
        /// The constructor only assigns AC to its out parameter and reads no hardware.
        /// </summary>
        public SUTInfoEntity(out PowerSource powerSource)
        {
            powerSource = PowerSource.AC;
        }

        /// <summary>
        /// This method gets power settings.
        /// </summary>
        public LowPowerPolicy GetPowerSettings(out PowerSource powerSource, string platformName, PlatformType platformType)
        {
            // Every settings value is parsed as hexadecimal, so a non-hex string makes
            // UInt32.Parse throw FormatException before any hardware is read. powerSource starts
            // as AC and is changed only for notebooks.
            _debugLog.Info("GetPowerSettings start");
            uint s3Offset = 0;
            uint s4Offset = 0;
            uint s5Offset = 0;
            uint s3DCBit = 0;
            uint s3ACBit = 0;
            uint s4DCBit = 0;
            uint s4ACBit = 0;
            uint s5DCBit = 0;
            uint s5ACBit = 0;
            bool s3DCState = false;
            bool s3ACState = false;
            bool s4DCState = false;
            bool s4ACState = false;
            bool s5DCState = false;
            bool s5ACState = false;
            LowPowerPolicy deepSleepSupportState = LowPowerPolicy.None;
            powerSource = PowerSource.AC;
            DataStruct.PowerSetting platformSettings = PowerSettings.Instance.GetPlatfromSettings(platformName?.Trim());
            _debugLog.Info("GetPowerSettings Platform settings: " + platformSettings.Platform);
            s3Offset = UInt32.Parse(platformSettings.StateParameters.FirstOrDefault(x => x.name == StateParametersType.S3Offset).value, NumberStyles.HexNumber);
            s4Offset = UInt32.Parse(platformSettings.StateParameters.FirstOrDefault(x => x.name == StateParametersType.S4Offset).value, NumberStyles.HexNumber);
            s5Offset = UInt32.Parse(platformSettings.StateParameters.FirstOrDefault(x => x.name == StateParametersType.S5Offset).value, NumberStyles.HexNumber);
            s3DCBit = UInt32.Parse(platformSettings.StateParameters.FirstOrDefault(x => x.name == StateParametersType.S3DCBit).value, NumberStyles.HexNumber);
            s3ACBit = UInt32.Parse(platformSettings.StateParameters.FirstOrDefault(x => x.name == StateParametersType.S3ACBit).value, NumberStyles.HexNumber);
            s4DCBit = UInt32.Parse(platformSettings.StateParameters.FirstOrDefault(x => x.name == StateParametersType.S4DCBit).value, NumberStyles.HexNumber);
            s4ACBit = UInt32.Parse(platformSettings.StateParameters.FirstOrDefault(x => x.name == StateParametersType.S4ACBit).value, NumberStyles.HexNumber);
            s5DCBit = UInt32.Parse(platformSettings.StateParameters.FirstOrDefault(x => x.name == StateParametersType.S5DCBit).value, NumberStyles.HexNumber);
            s5ACBit = UInt32.Parse(platformSettings.StateParameters.FirstOrDefault(x => x.name == StateParametersType.S5ACBit).value, NumberStyles.HexNumber);
            _debugLog.Info("Parsing settings finished");
            // With a ReadMethod other than MMIO or PCIConfiguration, all six states stay false and
            // the result is Disabled.
            switch (platformSettings.ReadMethod)
            {
                case PowerSettingsReadMethod.MMIO:
                    // Each MMIO read parses the same hex RegisterValue again as the base address.
                    // The state offset selects the register, and the AC or DC bit index selects
                    // the bit inside it.
                    s3DCState = ReadFromMemory(UInt32.Parse(platformSettings.RegisterValue, NumberStyles.HexNumber), s3Offset, s3DCBit);
                    s3ACState = ReadFromMemory(UInt32.Parse(platformSettings.RegisterValue, NumberStyles.HexNumber), s3Offset, s3ACBit);
                    s4DCState = ReadFromMemory(UInt32.Parse(platformSettings.RegisterValue, NumberStyles.HexNumber), s4Offset, s4DCBit);
                    s4ACState = ReadFromMemory(UInt32.Parse(platformSettings.RegisterValue, NumberStyles.HexNumber), s4Offset, s4ACBit);
                    s5DCState = ReadFromMemory(UInt32.Parse(platformSettings.RegisterValue, NumberStyles.HexNumber), s5Offset, s5DCBit);
                    s5ACState = ReadFromMemory(UInt32.Parse(platformSettings.RegisterValue, NumberStyles.HexNumber), s5Offset, s5ACBit);
                    break;
                case PowerSettingsReadMethod.PCIConfiguration:
                    // Bus, device, function and offset locate the PCI configuration register that
                    // holds the base address, and all six reads share them.
                    uint bus = UInt32.Parse(platformSettings.Bus, NumberStyles.HexNumber);
                    uint device = UInt32.Parse(platformSettings.Device, NumberStyles.HexNumber);
                    uint function = UInt32.Parse(platformSettings.Function, NumberStyles.HexNumber);
                    uint offset = UInt32.Parse(platformSettings.Offset, NumberStyles.HexNumber);
                    s3DCState = GetBitValue(bus, device, function, offset, s3Offset, s3DCBit);
                    s3ACState = GetBitValue(bus, device, function, offset, s3Offset, s3ACBit);
                    s4DCState = GetBitValue(bus, device, function, offset, s4Offset, s4DCBit);
                    s4ACState = GetBitValue(bus, device, function, offset, s4Offset, s4ACBit);
                    s5DCState = GetBitValue(bus, device, function, offset, s5Offset, s5DCBit);
                    s5ACState = GetBitValue(bus, device, function, offset, s5Offset, s5ACBit);
                    break;
            }

            // A state counts as enabled when either its AC bit or its DC bit is set.
            var s3State = s3DCState || s3ACState;
            var s4State = s4DCState || s4ACState;
            var s5State = s5DCState || s5ACState;

            // Combinations not listed keep None. For example, S3 set with S4 clear gives s3State
            // true and s4State false, which matches no branch.
            if (s3State && s4State && s5State)
            {
                deepSleepSupportState = LowPowerPolicy.S5S4S3;
            }
            else if (!s3State && s4State && s5State)
            {
                deepSleepSupportState = LowPowerPolicy.S5S4;
            }
            else if (!s3State && !s4State && s5State)
            {
                deepSleepSupportState = LowPowerPolicy.S5;
            }
            else if (!s3State && s4State && !s5State)
            {
                deepSleepSupportState = LowPowerPolicy.S4;
            }
            else if (!s3State && !s4State && !s5State)
            {
                deepSleepSupportState = LowPowerPolicy.Disabled;
            }

            // On tablets a full S5S4S3 result is reported as Disabled.
            if (deepSleepSupportState == LowPowerPolicy.S5S4S3 && platformType == PlatformType.Tablet)
            {
                deepSleepSupportState = LowPowerPolicy.Disabled;
            }

            if (platformType == PlatformType.Notebook)
            {
                // Any AC bit wins, so S3 DC set together with S4 AC set gives ACDC. The DC test
                // below runs only when every AC bit is clear, so it is true exactly when some DC
                // bit is set. With no bits set, the source stays AC.
                if (s3ACState || s4ACState || s5ACState)
                {
                    powerSource = PowerSource.ACDC;
                }
                else if ((s3DCState && !s3ACState) || (s4DCState && !s4ACState) || (s5DCState && !s5ACState))
                {
                    powerSource = PowerSource.DC;
                }
            }
            _debugLog.InfoFormat("GetPowerSettings {0}", deepSleepSupportState);
            _debugLog.Info("GetPowerSettings end");
            return deepSleepSupportState;
        }

        public static bool ReadFromMemory(uint registerValue, uint offset, uint bitIndex)
        {
            // Exit runs only when Initialize reported success. The registerValue parameter is
            // later reused to hold the value read from memory.
            bool initialized = false;
            IntPtr objPtr = IntPtr.Zero;
            try
            {
                _debugLog.Info("ReadFromMemory start");
                initialized = NalwinWrapper.Initialize();
                // Eight bytes are allocated although only four are read; finally frees them.
                objPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(8);
                // Reads four bytes at base plus offset. Checked arithmetic makes an address past
                // the uint range, such as 0xFFFFFFF0 + 0x20, throw OverflowException instead of
                // wrapping.
                KernelMemorySpace.ReadProtectedPhysicalMemory(objPtr, checked(registerValue + offset), 4);
                registerValue = PointerStructureManager.GetValueFromPointer<uint>(objPtr);
                registerValue = checked((uint)Utility.GetBitField(registerValue, 0, 32, 32));
                // Keeps the one-bit field at bitIndex, and Convert.ToBoolean maps any nonzero
                // result to true.
                registerValue = checked((uint)Utility.GetBitField(registerValue, bitIndex, 1, 32));
                return Convert.ToBoolean(registerValue);
            }
            finally
            {
                // Runs whether the read returned or threw, so the buffer is released on both
                // paths.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(objPtr);
                _debugLog.Info("ReadFromMemory end");
                if (initialized)
                {
                    NalwinWrapper.Exit();
                }
            }
        }

        private static bool GetBitValue(uint bus, uint device, uint function, uint firstOffset, uint secondOffset, uint bitIndex)
        {
            IntPtr objPtr = IntPtr.Zero;
            try
            {
                // Unlike ReadFromMemory, the result of Initialize is not kept, and Exit is called
                // in finally in every case.
                NalwinWrapper.Initialize();
                // firstOffset is a byte offset that is divided by 4 before it is passed, so 0x10
                // becomes 4.
                uint registerValue = PciConfigSpace.Read(bus, device, function, firstOffset / 4);
                // For example, a configuration value of 0xFED1C0A5 masks to 0xFED1C000, and adding
                // a secondOffset of 0x3C gives the physical address 0xFED1C03C. Checked arithmetic
                // throws OverflowException if the sum exceeds the uint range.
                registerValue = checked((registerValue & MASK) + secondOffset);
                objPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(8);
                KernelMemorySpace.ReadProtectedPhysicalMemory(objPtr, registerValue, 4);
                registerValue = PointerStructureManager.GetValueFromPointer<uint>(objPtr);
                registerValue = checked((uint)Utility.GetBitField(registerValue, 0, 32, 32));
                // The same single-bit extraction as in ReadFromMemory turns the bit at bitIndex
                // into the boolean result.
                registerValue = checked((uint)Utility.GetBitField(registerValue, bitIndex, 1, 32));
                return Convert.ToBoolean(registerValue);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(objPtr);
                NalwinWrapper.Exit();
            }
        }
    }
}
