using System;
using System.IO;
using System.Linq;
using APSCommon.General;
using HLAPI.Wireless;
using Intel.Manageability;
using Intel.Manageability.PowerPackages;
using Microsoft.Win32;
using NALWIN;
using PetsPowerDataStructure;
using PowerDataStructure;
using vProSystemAccessLib;
using vProSystemAccessLib.AMTHIMessages;
using vProSystemAccessLib.FWUMessages;
using Xunit;

namespace Utils.Tests
{
    public class FirmwareTests
    {
        static string Base => AppDomain.CurrentDomain.BaseDirectory;

        public FirmwareTests()
        {
            Agent.Start();
        }

        /// <summary>Lays a firmware tool's stand-in where the platform definitions point, with the facts it reports.</summary>
        static string InstallTool(string folder, string name, string stateFile, string state)
        {
            string path = Path.Combine(Base, "Extensions", "Bin", folder);
            Tools.Install(name == "TXEInfo64.exe" ? "MEInfoWin64.exe" : name, path, name);
            File.WriteAllText(Path.Combine(path, stateFile), state);
            return path;
        }

        [Fact]
        public void NalwinWrapperReportsTheNalError()
        {
            // With the driver marked unloaded, Initialize surfaces the NAL error. The finally
            // restores the flag for the other tests.
            Initialization.DriverLoaded = false;
            try
            {
                var ex = Assert.Throws<Exception>(() => NalwinWrapper.Initialize());
                Assert.Contains("error was returned from the NAL library", ex.Message);
            }
            finally
            {
                Initialization.DriverLoaded = true;
            }
        }

        /// <summary>
        /// The decimal capabilities value is read as the uint SKU. Flash ID #1 is parsed as hex to
        /// 0xEF4018, and the "Unknown" entry is dropped from JEDECList.
        /// </summary>
        const string MeFacts =
            "FW Version: 11.8.50.3399\n" +
            "FW Capabilities: 268435456\n" +
            "SPI Flash ID #1: EF4018\n" +
            "SPI Flash ID #2: Unknown\n";

        [Fact]
        public void MeInfoReadsItsFieldsFromTheTool()
        {
            InstallTool("MEInfo", "MEInfoWin64.exe", "fwinfo.state", MeFacts);
            var me = new MeInfo.MeInfo();
            me.UpdatePlatformVersion(PlatformVersion.ME_11);
            me.UpdateOsBits("64-bit");
            me.UpdatePlatformSize(PlatformSize.Size1_5Mb);
            Assert.Equal("11.8.50.3399", me.FirmwareVersion);
            Assert.Equal(268435456u, me.Sku);
            Assert.Equal(new uint[] { 0xEF4018 }, me.JEDECList);
            Assert.Contains("SPI Flash ID #1: EF4018", me.GetMEInfoLog);
            // The switch is passed through, so -feat returns only the named line. A label the tool
            // lacks gives "N/A".
            Assert.Equal("FW Version: 11.8.50.3399", me.GetMEInfoLogWithCommand("-feat \"FW Version\"").Trim());
            Assert.Equal("N/A", me.GetMEInfoLabelValue("-feat", "Missing Field:"));

            var byId = new MeInfo.MeInfo("9.0");
            // The platform ID wins over the "9.0" from the constructor, so the ME11 tool answers.
            byId.UpdatePlatformID("ME11");
            Assert.Equal("11.8.50.3399", byId.FirmwareVersion);
            var byVersion = new MeInfo.MeInfo();
            // Version 11.5 reaches the same tool as platform ME11.
            byVersion.UpdateFirmwareVersion(new Version(11, 5));
            Assert.Equal("11.8.50.3399", byVersion.FirmwareVersion);
            // With no platform for its version there is no tool to run.
            Assert.Throws<FileNotFoundException>(() => new MeInfo.MeInfo().FirmwareVersion);
        }

        [Fact]
        public void MeInfoAsksTheMeAndReadsItsRegisters()
        {
            var me = new MeInfo.MeInfo();
            // HeciHostIF replies are static, so they carry over into later tests unless they are
            // reset.
            HeciHostIF.ConfigurationInfo = new GET_CONFIGURATION_INFO_RESPONSE { ProvisioningState = 2, CurrentControlMode = 3 };
            HeciHostIF.ControlMode = new GET_CONTROL_MODE_RESPONSE { ControlMode = 2 };
            HeciHostIF.InfoMsgReply = new FWU_GET_INFO_MSG_REPLY { MajorVersion = 11, MinorVersion = 8 };
            HeciHostIF.Fqdn = "sut.example.test";
            // 0 means success, and provisioning state 2 reads as PostProvisioning.
            Assert.Equal(0u, me.GetProvisioningState(out MeInfo.ProvisioningState state));
            Assert.Equal(MeInfo.ProvisioningState.PostProvisioning, state);
            Assert.Equal(0u, me.GetFqdn(out string fqdn));
            Assert.Equal("sut.example.test", fqdn);
            Assert.Equal(3u, me.GetConfigurationInfo().CurrentControlMode);
            Assert.Equal(2u, me.GetControlMode().ControlMode);
            Assert.Equal(8, me.GetInfoMsgReply().MinorVersion);
            HeciHostIF.MePresent = false;
            try
            {
                // With no ME, the provisioning call still returns 0 with state None, while the
                // FQDN call returns 1 and an empty name.
                Assert.Equal(0u, me.GetProvisioningState(out state));
                Assert.Equal(MeInfo.ProvisioningState.None, state);
                Assert.Equal(1u, me.GetFqdn(out fqdn));
                Assert.Equal("", fqdn);
            }
            finally
            {
                HeciHostIF.MePresent = true;
            }

            uint[] registers = { 0x90000245, 0x86110126, 0x00000020, 0x00004000, 0x00000000, 0x00000000 };
            uint[] offsets = { 0x40, 0x48, 0x60, 0x64, 0x68, 0x6C };
            // Write takes a dword index, so each byte offset is divided by 4: 0x48 becomes 18. All
            // six values are printed in order, padded to eight hex digits.
            for (int i = 0; i < offsets.Length; i++) PciConfigSpace.Write(0, 0x16, 0, offsets[i] / 4, registers[i]);
            Assert.Equal("FWSTS1: 0x90000245\nFWSTS2: 0x86110126\nFWSTS3: 0x00000020\nFWSTS4: 0x00004000\nFWSTS5: 0x00000000\nFWSTS6: 0x00000000\n", me.FirmwareStatus);

            KernelMemorySpace.WritePhysicalMemory(0xFED30010, BitConverter.GetBytes(0x00000004u));
            // The dword at 0xFED30000 + 0x10 holds 4, which has only bit 2 set, so bit 2 reads
            // true and bit 1 reads false.
            Assert.True(me.GetStateAfterG3(0xFED30000, 0x10, 2));
            Assert.False(me.GetValueFromMemory(0xFED30000, 0x10, 1));
            // 0xFFFFFFF0 + 0x20 does not fit in 32 bits and throws instead of wrapping.
            Assert.Throws<OverflowException>(() => me.GetValueFromMemory(0xFFFFFFF0, 0x20, 0));
        }

        [Fact]
        public void PowerSettingsComeFromTheRegistersTheFileNames()
        {
            var me = new MeInfo.MeInfo();
            // ME11 reads PCI: the base at 0:1F.2 offset 0x48, then S3/S4/S5 dwords at 0x20/0x24/0x28.
            PciConfigSpace.Write(0, 0x1F, 2, 0x48 / 4, 0xFE100005);
            // The base reads as 0xFE100005, but the dwords are taken from 0xFE100020 onward, so
            // the low bits are dropped.
            KernelMemorySpace.WritePhysicalMemory(0xFE100020, BitConverter.GetBytes(0u));
            KernelMemorySpace.WritePhysicalMemory(0xFE100024, BitConverter.GetBytes(2u));
            KernelMemorySpace.WritePhysicalMemory(0xFE100028, BitConverter.GetBytes(2u));
            Assert.Equal(LowPowerPolicy.S5S4, me.GetPowerSettingsConfiguration(out PowerSource source, "ME11", PlatformType.Desktop));
            Assert.Equal(PowerSource.AC, source);

            // Any other platform takes the MMIO entry at 0xFE000000; DC bits alone on a notebook.
            KernelMemorySpace.WritePhysicalMemory(0xFE000020, BitConverter.GetBytes(1u));
            KernelMemorySpace.WritePhysicalMemory(0xFE000024, BitConverter.GetBytes(1u));
            KernelMemorySpace.WritePhysicalMemory(0xFE000028, BitConverter.GetBytes(1u));
            Assert.Equal(LowPowerPolicy.S5S4S3, me.GetPowerSettingsConfiguration(out source, "Other", PlatformType.Notebook));
            Assert.Equal(PowerSource.DC, source);
            // With the same registers, a tablet gives Disabled.
            Assert.Equal(LowPowerPolicy.Disabled, me.GetPowerSettingsConfiguration(out source, "Other", PlatformType.Tablet));
        }

        [Fact]
        public void MeInfoTalksToTheAmtFirmware()
        {
            var me = new MeInfo.MeInfo();
            // The connection is answered by the machine registered under the same host name, and
            // link policy 3 is replaced by 32768.
            AMTInstanceFactory.Machines["sut.example.test"] = new AMTMachine
            {
                UserName = "admin",
                Password = "secret",
                LinkPolicy = (WiFiLinkPolicy)3,
                PowerPackage = new LegacyPowerPackageDetails { PowerPackage = new SupportedSetPowerPackage("On in S0"), InactivityTimeout = 20 },
            };
            var conn = new ConnectionInfoEX("sut.example.test", "admin", "secret", false, string.Empty, ConnectionInfoEX.AuthMethod.Any);
            me.SetLinkPolicyAvailableInS0(conn);
            Assert.Equal((WiFiLinkPolicy)32768, AMTInstanceFactory.Machines["sut.example.test"].LinkPolicy);
        }

        [Fact]
        public void MeInfoReadsTheAgentAndItsServices()
        {
            var me = new MeInfo.MeInfo();
            string service = Path.Combine(Tools.NewFolder(), "LMS.exe");
            File.Copy(typeof(CMD).Assembly.Location, service);
            // LMS has a quoted ImagePath and UNS an unquoted one, and both resolve to the copied
            // file's version. Once the key is deleted, the version is empty and nothing throws.
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Services\LMS", "ImagePath", "\"" + service + "\"");
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Services\UNS", "ImagePath", service);
            Assert.Equal("1.0.0.0", me.LmsVersion);
            Assert.Equal("1.0.0.0", me.UnsVersion);
            Registry.LocalMachine.DeleteSubKeyTree(@"System\CurrentControlSet\Services\UNS");
            Assert.Equal(string.Empty, me.UnsVersion);
            Assert.Equal("1.0.0.0", me.AgentVersion);
            Assert.Equal(Base, me.AgentPath);

            string tool = Path.Combine(Base, "Extensions", "HostConfiguration");
            Tools.Install("PETSEnableWrapper.cmd", tool);
            // The password carries an "&" that has to get through the .cmd wrapper. Only the user
            // name shows up in the state file.
            me.RunSutConfigurationTool("Test User", "se&cret");
            Assert.Equal("enabled for Test User", File.ReadAllText(Path.Combine(tool, "hostconfig.state")).Trim());
        }

        [Fact]
        public void FirmwareImagesGoThroughFWUpdate()
        {
            string tool = InstallTool(Path.Combine("FWUpdate", "8.x"), "FWUpdLcl.exe", "fwupdate.state", "8.1.40.1416\n");
            string folder = Tools.NewFolder();
            string image = Path.Combine(folder, "new image.bin");
            File.WriteAllText(image, "FW Version: 8.1.65.1586\n");

            // Version 8.1 selects the FWUpdate/8.x tool. 11.0 has no tool, so the constructor
            // throws.
            var update = new FWUpdate(new Version(8, 1));
            Assert.Equal("8.1.40.1416", update.FWVersionFromFWUpdateTool());
            Assert.Equal("8.1.65.1586", update.GetFWVersionOfImageFile(image));
            Assert.Equal("8.0.0.1067", update.GetFWUpdateToolVersion());
            var ex = Assert.Throws<Exception>(() => update.GetFWVersionOfImageFile(Path.Combine(folder, "none.bin")));
            // A missing image surfaces the tool's error number in the message.
            Assert.Contains("Error 8707", ex.Message);
            Assert.Throws<Exception>(() => new FWUpdate(new Version(11, 0)));

            var me = new MeInfo.MeInfo("8.1");
            Assert.Equal("8.1.65.1586", me.GetFWVersionOfImageFile(image));
            me.FWUpdate(image);
            Assert.Equal("8.1.65.1586", update.FWVersionFromFWUpdateTool());
            var txe = new TxeInfo.TxeInfo();
            txe.UpdateFirmwareVersion(new Version(8, 0));
            string saved = Path.Combine(folder, "saved.bin");
            // TXE at 8.0 uses the same 8.x tool, and the image it saves reads back the version
            // just flashed.
            txe.SaveCurrentImageToFile(saved);
            Assert.Equal("8.1.65.1586", txe.GetFWVersionOfImageFile(saved));
            txe.FWUpdate(image);
            Assert.Throws<Exception>(() => txe.FWUpdate(Path.Combine(folder, "none.bin")));
            // The failed update leaves the last good version in the tool's state.
            Assert.Equal("8.1.65.1586\n", File.ReadAllText(Path.Combine(tool, "fwupdate.state")));
        }

        [Fact]
        public void TxeInfoReadsItsFieldsFromTheTool()
        {
            InstallTool("TXEInfo", "TXEInfo64.exe", "fwinfo.state",
                "FW Version: 3.1.50.2222\nFW Capabilities: 1024\nFW Status Register1: 0x1E000255\nFW Status Register2: 0x00000000\n");
            var txe = new TxeInfo.TxeInfo();
            // With no platform version set, FirmwareStatus is "" rather than an exception. The
            // status registers are relabelled FWSTS1 and FWSTS2.
            Assert.Equal("", txe.FirmwareStatus);
            txe.UpdatePlatformVersion(PlatformVersion.ME_11);
            txe.UpdateOsBits("64");
            Assert.Equal("3.1.50.2222", txe.FirmwareVersion);
            Assert.Equal(1024u, txe.Sku);
            Assert.Equal("FWSTS1: 0x1E000255\nFWSTS2: 0x00000000\n", txe.FirmwareStatus);
        }
    }
}

namespace Utils.Tests
{
    public class IccTests
    {
        /// <summary>
        /// Each bracketed section is the tool's answer to one command, and the parsers read the
        /// "key : value" and "key = value" lines beneath it.
        /// </summary>
        const string Answers = @"[gc bclk current]
changeallowed : 0
freqchangeallowed : 1
min frequency = 24000000 Hz
ssc percent = 3
max ssc percent = 5
[gp]
number_of_icc_profiles = 2
failsafe_boot_profile_index = 0
icc_profile_is_selected_by : Yes
current_boot_profile_index = 1
Name = Default
Profile base = 0x1000
Name = Overclock
Profile base = 0x2000
[gcdr]
clock_id = 0 BCLK
clock_usage = CPU
frequency_min = 90000000 Hz
frequency_max = 110000000 Hz
spread_min = 0
spread_max = 5
step = 1000
flags = 0
reserved0 = 0
reserved1 = 0
[gl]
FW Lock State : 3 (Locked)
[gr curregs]
flags = 0x0
record_length = 2
0x9A2C = 0x00040000
0x9A30 = 0x00000011
[gm]
CRC : 0xaa996767
Version  : 0x2
Product : PCH-H
Stepping : 0xD1
Length : 0x30
0x0000 : 00 01 02 03 04 05 06 07 08 09 0a 0b 0c 0d 0e 0f
0x0010 : 10 11 12 13 14 15 16 17 18 19 1a 1b 1c 1d 1e 1f
0x0020 : 20 21 22 23 24 25 26 27 28 29 2a 2b 2c 2d 2e 2f
[gcc]
icc_boot_status_report = 0x0000b006 (Change Successful)
";

        [Fact]
        public void IccSettingsComeFromTheClockControlTool()
        {
            Agent.Start();
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Extensions", "Bin", "CCT");
            Tools.Install("cctwin.exe", Path.Combine(folder, "11.5"));
            File.WriteAllText(Path.Combine(folder, "cct.state"), Answers);
            // The backslash-relative folder from the definitions is linked to the real one so that
            // it resolves on this host.
            Tools.LinkWindowsRelativeFolder(".\\Extensions\\Bin\\CCT\\11.5", Path.Combine(folder, "11.5"));
            PchSpiFlash.PlatformVersion = PlatformVersion.ME_11;
            var icc = new ICC.ICCUtils();

            ICC.BCLKSettings bclk = icc.GetBCLKPLLSettings(out bool ran, out string output);
            Assert.True(ran);
            // Values are read without their unit: "24000000 Hz" becomes 24000000.
            Assert.Equal(new[] { 1, 0, 24000000, 3 }, new[] { bclk.FreqChangeAllowed, bclk.ChangeAllowed, bclk.Min_BCLKFrequency, bclk.BCLK_SSC_Percent });
            icc.SetBCLKPLLSettings(out bool set, out output);
            Assert.True(set);
            Assert.EndsWith("[last set]\nfrequency = 99000000 Hz, ssc = 0%, perm\n", File.ReadAllText(Path.Combine(folder, "cct.state")));

            ICC.GetProfileResult profiles = icc.GetProfile();
            Assert.Equal(2, profiles.number_of_icc_profiles);
            // "Yes" is reported as runtime selection, and any other value such as BIOS passes
            // through unchanged.
            Assert.Equal("runtime profile selection allowed", profiles.icc_profile_is_selected_by);
            Assert.Equal(new[] { "Default", "Overclock" }, profiles.AvailableProfiles.Select(p => p.ProfileName));
            // current_boot_profile_index is zero-based, so 1 selects Overclock at 0x2000.
            Assert.Equal("0x2000", profiles.SelectedProfile.ProfileBase);
            File.WriteAllText(Path.Combine(folder, "cct.state"), Answers.Replace("selected_by : Yes", "selected_by : BIOS"));
            Assert.Equal("BIOS", icc.GetProfile().icc_profile_is_selected_by);

            ICC.ClockRange clock = Assert.Single(icc.GetClockRangeDefinition(out string passed));
            Assert.Equal("Passed", passed);
            // "0 BCLK" is split into Id 0 and Name BCLK, and the frequencies are doubles.
            Assert.Equal(new object[] { 0, "BCLK", "CPU", 90000000d, 110000000d }, new object[] { clock.Id, clock.Name, clock.clock_usage, clock.frequency_min, clock.frequency_max });
            Assert.Equal(3, icc.GetFWLockState(out output));
            // Only the hex code is returned, without the text in parentheses.
            Assert.Equal("0x0000b006", icc.GetBootStatusReport(out ran));

            ICC.ChipsetInitSettings chipset = icc.ParseChipsetInitSettingsData(icc.GetChipsetInitSettings(out ran));
            // Length 0x30 is read as 48. After four header bytes, sixteen two-byte words fill 0x04
            // to 0x23: bytes 04 05 give "0504". From 0x24 on, dwords are byte-reversed: 24 25 26
            // 27 give "27262524".
            Assert.Equal(new object[] { 0xaa996767u, 2u, "PCH-H", 0xD1u, 48d }, new object[] { chipset.CRC, chipset.Version, chipset.Product, chipset.Stepping, chipset.Length });
            Assert.Equal(16, chipset.GroupTable.Count);
            Assert.Equal("0504", chipset.GroupTable[0]);
            Assert.Equal(new[] { "27262524", "2b2a2928", "2f2e2d2c" }, chipset.Entries);

            string registers = icc.GetCurrentProfileRegisters(out ran);
            string csv = Path.Combine(Tools.NewFolder(), "expected.csv");
            // The CSV columns are register, severity, expected value and mask. 0x00040000 masked
            // by 0xFFFBFFFF is 0 and matches. 0x11 is not 0x10, but a Warning still counts as a
            // match.
            File.WriteAllText(csv, "0x9A2C,Error,0x00000000,0xFFFBFFFF\n0x9A30,Warning,0x10,0xFF\n");
            Tuple<bool, string> match = icc.CompareICCResultvsCSV(registers, csv);
            Assert.True(match.Item1);
            Assert.Equal("Warning: Register 0x9A30 current value is: 0x11, but the expected value is: 0x10", match.Item2.Trim());
            File.WriteAllText(csv, "0x9A2C,Error,0x00000000,0xFFFFFFFF\n");
            match = icc.CompareICCResultvsCSV(registers, csv);
            // Under a full mask 0x40000 is not 0, so the result is an Error. A register missing
            // from the CSV is also reported as an Error.
            Assert.False(match.Item1);
            Assert.Contains("Error: Register 0x9A2C current value is: 0x40000, but the expected value is: 0x0", match.Item2);
            Assert.Contains("Error: Register 0x9A30 current value is: 0x11, but it doesn't have expected value.", match.Item2);

            File.WriteAllText(Path.Combine(folder, "cct.state"), "");
            // Empty tool output gives -1, with "(FAILURE)" in the output.
            Assert.Equal(-1, icc.GetFWLockState(out output));
            Assert.Contains("(FAILURE)", output);

            // A platform missing from the definitions is taken, and only its tool run refused.
            PchSpiFlash.PlatformVersion = PlatformVersion.NONE;
            var unlisted = new ICC.ICCUtils();
            Assert.Throws<ArgumentOutOfRangeException>(() => unlisted.GetFWLockState(out output));
            PchSpiFlash.PlatformVersion = PlatformVersion.ME_11;
        }
    }
}
