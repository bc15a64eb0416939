using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Utils.Configuration;
using Utils.DataStruct;
using Utils.Exceptions;
using Utils.GlobalParameter;
using Utils.ParametersConfiguration;
using Utils.PlatfromDefinitions;
using Xunit;

namespace Utils.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every fact, so the agent is started once per test and not
    /// once per class.
    /// </summary>
    public class ConfigTests
    {
        static string Base => AppDomain.CurrentDomain.BaseDirectory;

        public ConfigTests()
        {
            Agent.Start();
        }

        [Fact]
        public void AppConfigReadsSettingsWithTheirDefaults()
        {
            Assert.Equal(Path.Combine(Base, "Data", "SupportedPlatforms.xml"), AppConfig.SupportedPlatformsDefinitionFile);
            Assert.Equal(Base, AppConfig.ImagePath);
            // GetKey(false, ...) returns the raw setting, and an unknown key gives the empty
            // string. GetKey(true, ...) resolves the value against Base, so an unknown key yields
            // Base itself.
            Assert.Equal("45", AppConfig.GetKey(false, "WSMANTimeoutLAN"));
            Assert.Equal(string.Empty, AppConfig.GetKey(false, "NoSuchKey"));
            Assert.Equal(Base, AppConfig.GetKey(true, "NoSuchKey"));
            // Backslash separators in a relative path become platform separators: ".\sub\file.txt"
            // turns into Base/sub/file.txt. An absolute path comes back unchanged. Whitespace
            // alone throws rather than resolving to Base.
            Assert.Equal(Path.Combine(Base, "sub", "file.txt"), AppConfig.GetAbsolutePath(".\\sub\\file.txt"));
            Assert.Equal("/opt/file.txt", AppConfig.GetAbsolutePath("/opt/file.txt"));
            Assert.Throws<ArgumentNullException>(() => AppConfig.GetAbsolutePath(" "));
        }

        /// <summary>
        /// The class is public with settable properties so that XmlSerializer can create and fill
        /// it.
        /// </summary>
        public class Sample
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void XmlUtilsSerializesReadsAndValidates()
        {
            string folder = Tools.NewFolder();
            string file = Path.Combine(folder, "sample.xml");
            XmlUtils.Serialize(new Sample { Name = "a", Count = 2 }, file);
            Assert.Equal(2, XmlUtils.Deserialize<Sample>(file).Count);
            // The memory variant returns the XML as a string, and the reader takes the target type
            // at run time.
            string xml = XmlUtils.MemoryStreamSerialize(new Sample { Name = "b", Count = 3 });
            Assert.Equal("b", ((Sample)XmlUtils.MemoryStreamDeserialze(xml, typeof(Sample))).Name);
            Assert.Throws<FileNotFoundException>(() => XmlUtils.Deserialize<Sample>(Path.Combine(folder, "none.xml")));

            File.WriteAllText(Path.Combine(folder, "image.xml"), "<Image><Platform><Sku value=\"Corporate\" size=\"5\" /></Platform></Image>");
            // GetValueFromXml walks Image, then Platform, then Sku and reads the named attribute.
            // A missing element throws a plain Exception rather than returning empty.
            Assert.Equal("5", XmlUtils.GetValueFromXml(Path.Combine(folder, "image.xml"), "Platform", "Sku", "size"));
            Assert.Throws<Exception>(() => XmlUtils.GetValueFromXml(Path.Combine(folder, "image.xml"), "Platform", "Missing"));

            File.WriteAllText(Path.Combine(folder, "sample.xsd"),
                "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:element name=\"Sample\"><xs:complexType><xs:sequence>" +
                "<xs:element name=\"Name\" type=\"xs:string\" /><xs:element name=\"Count\" type=\"xs:int\" />" +
                "</xs:sequence></xs:complexType></xs:element></xs:schema>");
            // The schema is named by a relative noNamespaceSchemaLocation, so sample.xsd has to
            // sit beside the document.
            string Doc(string count) => "<Sample xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"sample.xsd\"><Name>c</Name><Count>" + count + "</Count></Sample>";
            File.WriteAllText(file, Doc("4"));
            Assert.Equal(4, XmlUtils.DeserializeAndValidate<Sample>(file, s => XmlUtils.Validate(file)).Count);
            // Count stays a valid int, but the extra element breaks the schema's sequence, so the
            // schema rejects the document and the int parse does not.
            File.WriteAllText(Path.Combine(folder, "bad.xml"), Doc("four").Replace("<Count>four</Count>", "<Count>1</Count><Extra />"));
            Assert.Throws<Exception>(() => XmlUtils.DeserializeAndValidate<Sample>(Path.Combine(folder, "bad.xml"), s => XmlUtils.Validate(Path.Combine(folder, "bad.xml"))));
            // A schema outside the document's folder is not read, so nothing checks the document.
            File.WriteAllText(Path.Combine(folder, "..", "outside.xsd"), File.ReadAllText(Path.Combine(folder, "sample.xsd")).Replace("xs:int", "xs:boolean"));
            File.WriteAllText(file, Doc("4").Replace("sample.xsd", "../outside.xsd"));
            // No exception is thrown here, although "4" is not an xs:boolean.
            XmlUtils.Validate(file);
        }

        [Fact]
        public void AutomationParametersAnswerAndSave()
        {
            // AnswerSource starts as QuestionsToUser, and that makes IsManualPSS true. An unknown
            // name or section gives "" instead of throwing.
            Assert.Equal("QuestionsToUser", AutomationParameters.Instance.GetValuesBySectionAndName("SPI/PSS Automation", "AnswerSource"));
            Assert.Equal("", AutomationParameters.Instance.GetValuesBySectionAndName("APS", "Missing"));
            Assert.Equal("", AutomationParameters.Instance.GetValuesBySectionAndName("No section", "Missing"));
            Assert.True(ManualOrAutomatedTeststep.IsManualPSS());
            // The instance taken before the save is kept to show that it still answers correctly
            // afterwards.
            var kept = AutomationParameters.Instance;
            try
            {
                AutomationParameters.GetAutomationParameter("SPI/PSS Automation", "AnswerSource").Value = "ImageValues";
                // Each lookup right after a save reads the saved file.
                kept.UpdateParametersFile();
                Assert.Equal("ImageValues", kept.GetValuesBySectionAndName("SPI/PSS Automation", "AnswerSource"));
                // Saving twice in a row must leave both the file and the lookup unchanged.
                kept.UpdateParametersFile();
                kept.UpdateParametersFile();
                Assert.Equal("ImageValues", AutomationParameters.GetAutomationParameter("SPI/PSS Automation", "AnswerSource").Value);
                Assert.Contains("<Value>ImageValues</Value>", File.ReadAllText(AppConfig.AutomationParametersXML));
                Assert.False(ManualOrAutomatedTeststep.IsManualPSS());
            }
            finally
            {
                // This restores the shared parameters file even when an assert fails, so later
                // tests see QuestionsToUser again.
                AutomationParameters.GetAutomationParameter("SPI/PSS Automation", "AnswerSource").Value = "QuestionsToUser";
                AutomationParameters.Instance.UpdateParametersFile();
            }
        }

        [Fact]
        public void GeneralParametersAnswerBySourceAndSave()
        {
            // Drops the cached instance so the next Instance rereads the file.
            GeneralParameters.ResetSinglton();
            var parameters = GeneralParameters.Instance;
            // The same name answers by value type: 180 for ANDROID, 300 for GRANTLY and 120 for
            // OTHER. A missing name gives "0", not "".
            Assert.Equal("180", parameters.GetValuesBySectionAndName(GeneralParameterValueTypes.ANDROID, "Timeouts", "BootTimeout"));
            Assert.Equal("300", parameters.GetValuesBySectionAndName(GeneralParameterValueTypes.GRANTLY, "Timeouts", "BootTimeout"));
            Assert.Equal("120", parameters.GetValuesBySectionAndName(GeneralParameterValueTypes.OTHER, "Timeouts", "BootTimeout"));
            Assert.Equal("0", parameters.GetValuesBySectionAndName(GeneralParameterValueTypes.OTHER, "Timeouts", "Missing"));
            Assert.Equal(new[] { "Timeouts", "Network" }, parameters.SectionNames());
            Assert.Equal(2, parameters.Sections("Timeouts").Count);

            string file = AppConfig.GeneralParametersXML;
            string saved = File.ReadAllText(file);
            try
            {
                // Without a value type, the lookup returns the parameter object itself, and its
                // Value is what gets saved.
                parameters.GetValuesBySectionAndName("Network", "RemoteInterface").Value = "WLAN";
                parameters.UpdateGeneralParameters();
                // The reset comes before the read-back so the value is read from the saved file
                // and not from the cached object.
                GeneralParameters.ResetSinglton();
                Assert.Equal("WLAN", GeneralParameters.Instance.GetValuesBySectionAndName(GeneralParameterValueTypes.OTHER, "Network", "RemoteInterface"));
            }
            finally
            {
                // The original text is written back and the singleton is dropped again, so no
                // later test sees WLAN.
                File.WriteAllText(file, saved);
                GeneralParameters.ResetSinglton();
            }
        }

        [Fact]
        public void HiddenParametersStayOutOfTheLog()
        {
            var config = ParametersConfigManager.Instance;
            // ProvisioningKey is hidden in the provisioning block of the amt plugin but logged in
            // another block. AdminPassword and password are hidden whatever the block and plugin.
            // An ordinary name in the provisioning block is logged.
            Assert.False(config.IncludeParameterInLog("ProvisioningKey", "provisioning", "amt"));
            Assert.True(config.IncludeParameterInLog("ProvisioningKey", "Other", "AMT"));
            Assert.False(config.IncludeParameterInLog("AdminPassword", "Other", "AMT"));
            Assert.False(config.IncludeParameterInLog("password", "Any block", "Any plugin"));
            Assert.True(config.IncludeParameterInLog("Timeout", "Provisioning", "AMT"));
        }

        [Fact]
        public void PlatformDefinitionsSelectToolsAndChoices()
        {
            var platforms = SupportedPlatformsConfigurations.Instance;
            // An unlisted tool or platform yields a SystemTool whose Path and Command are empty
            // strings, not null. Path keeps the backslashes of the definition, joined to Base.
            SystemTool meInfo = platforms.SelectSystemTool("MEInfo", "ME11", "", "");
            Assert.Equal("MEInfoWin64.exe", meInfo.Command);
            Assert.Equal(Path.Combine(Base, "Extensions\\Bin\\MEInfo"), meInfo.Path);
            SystemTool missing = platforms.SelectSystemTool("FPT", "ME11", "", "");
            Assert.Equal("", missing.Path);
            Assert.Equal("", missing.Command);
            Assert.Equal("", platforms.SelectSystemTool("MEInfo", "Unknown", "", "").Command);

            // Lists come back in file order. An unknown platform makes the query throw, while tool
            // selection returns empties.
            Assert.Equal(new[] { "Corporate", "Consumer" }, platforms.SelectSkuQuery("ME11").Select(s => s.ID));
            Assert.Equal(new[] { "Desktop", "Notebook" }, platforms.SelectPlatformTypesQuery("ME11", "Corporate").Select(t => t.Type));
            Assert.Equal(new[] { "LAN", "WLAN" }, platforms.SelectNetworkQuery("ME11", "Corporate", "Desktop").Select(n => n.Type));
            Assert.Equal(new[] { "Windows" }, platforms.SelectOSQuery("ME11", "Corporate", "LAN"));
            Assert.Throws<InvalidOperationException>(() => platforms.SelectSkuQuery("Unknown"));
        }

        [Fact]
        public void PowerSettingsAndStatusCodesComeFromTheirFiles()
        {
            // A listed platform uses its own entry, and any other name falls back to the MMIO
            // entry with an S3 offset of "20".
            PowerSetting named = PowerSettings.Instance.GetPlatfromSettings("ME11");
            Assert.Equal(PowerSettingsReadMethod.PCIConfiguration, named.ReadMethod);
            Assert.Equal("1F", named.Device);
            PowerSetting fallback = PowerSettings.Instance.GetPlatfromSettings("Other");
            Assert.Equal(PowerSettingsReadMethod.MMIO, fallback.ReadMethod);
            Assert.Equal("20", fallback.StateParameters.Single(p => p.name == StateParametersType.S3Offset).value);

            Assert.Equal("This device is disabled.", PlatformDevicesStatusCode.Instance.StatusCodes.Single(c => c.Code == 22).Description);

            // GetSupportedPlatformByCPUID reads the processor over WMI, then maps it through this.
            var platformByCpuid = typeof(CPUIDUtils.PlatformDetectionUtils).GetMethod("GetPlatformStrbyCPUID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            // An unknown CPUID maps to "" rather than throwing.
            Assert.Equal("SKL", platformByCpuid.Invoke(null, new object[] { "506E3" }));
            Assert.Equal("", platformByCpuid.Invoke(null, new object[] { "00000" }));
        }

        [Fact]
        public void GlobalParametersAreTypedAndExpanded()
        {
            // The manager is a shared singleton, so it is cleared at the start and again at the
            // end.
            var manager = GlobalParameterManager.Instance;
            manager.Clear();
            // Names ignore case for reads and writes: "timeout", "Timeout" and "TIMEOUT" reach one
            // entry.
            manager.AddGlobalParameter("Timeout", "30", ParameterValueTypes.NUMERIC, "seconds");
            Assert.Equal("30", manager["timeout"]);
            Assert.Equal("30", manager.GetGlobalParameter("Timeout"));
            manager["Timeout"] = "45";
            Assert.Equal("45", manager.GetGlobalParameter("TIMEOUT"));
            manager.SetGlobalParameter("Host", "10.0.0.5", ParameterValueTypes.IP, "address");
            Assert.Equal(ParameterValueTypes.IP, manager.getTypeByName("host"));
            // The indexer checks the new value against the stored type, so "soon" is refused for
            // NUMERIC. Writing an unknown name throws, but reading one gives null.
            Assert.Throws<InvalidGlobalParameterException>(() => manager["Timeout"] = "soon");
            // SetGlobalParameter validates too: "maybe" is no BOOL.
            Assert.Throws<InvalidGlobalParameterException>(() => manager.SetGlobalParameter("Flag", "maybe", ParameterValueTypes.BOOL));
            Assert.Throws<KeyNotFoundException>(() => manager["Missing"] = "1");
            Assert.Null(manager["Missing"]);

            // MAC takes dashes with hex digits in either case, but not colons. SEC allows a
            // fraction. An IP octet above 255 fails. REMOTE_INTERFACE ignores case.
            // SERIALIZED_OBJECT takes any text.
            Assert.True(manager.IsValid(ParameterValueTypes.MAC, "00-1A-2b-3C-4D-5E"));
            Assert.False(manager.IsValid(ParameterValueTypes.MAC, "00:1A:2B:3C:4D:5E"));
            Assert.True(manager.IsValid(ParameterValueTypes.SEC, "12.5"));
            Assert.False(manager.IsValid(ParameterValueTypes.IP, "256.1.1.1"));
            Assert.True(manager.IsValid(ParameterValueTypes.REMOTE_INTERFACE, "wlan"));
            Assert.True(manager.IsValid(ParameterValueTypes.SERIALIZED_OBJECT, "<anything/>"));
            // The first argument is the maximum. A value equal to it passes and 601 fails. A null
            // maximum allows anything.
            Assert.True(GlobalParameterManager.IsMaxValid("600", "600"));
            Assert.False(GlobalParameterManager.IsMaxValid("600", "601"));
            Assert.True(GlobalParameterManager.IsMaxValid(null, "601"));

            Assert.True(manager.IsMacro("$(timeout)"));
            Assert.False(manager.IsMacro("$(other)"));
            // Known macros are replaced whatever their case, and unknown ones are left exactly as
            // written.
            Assert.Equal("wait 45 s on 10.0.0.5, keep $(other)", manager.UpdateString("wait $(Timeout) s on $(HOST), keep $(other)"));
            manager.Clear();
        }

        [Fact]
        public void DefaultParametersAreSavedOncePerPackageAndSection()
        {
            var defaults = LoadDefaultParameters.Instance;
            defaults.ProjectPath = Tools.NewFolder();
            var manager = GlobalParameterManager.Instance;
            manager.Clear();
            manager.AddGlobalParameter("Timeout", "30", ParameterValueTypes.NUMERIC, null);
            defaults.CurrentPackageName = "PkgAB";
            // Package names are matched whole. PkgA gets its own entry after PkgAB, and "Pkg"
            // matches neither, so it reads as null.
            Assert.True(defaults.SaveOriginalValuesToXMLFile());
            manager["Timeout"] = "45";
            defaults.CurrentPackageName = "PkgA";
            Assert.True(defaults.SaveOriginalValuesToXMLFile());
            manager["Timeout"] = "60";
            defaults.CurrentPackageName = "PkgAB";
            // A second save for a package still returns true, but the first values stay: PkgAB
            // keeps 30, not 60. Keys read back upper case.
            Assert.True(defaults.SaveOriginalValuesToXMLFile());
            manager.Clear();

            string file = Path.Combine(defaults.ProjectPath, defaults.XMLFileName);
            Assert.Equal("30", defaults.GetOriginalParameters(file, "PkgAB")["TIMEOUT"]);
            Assert.Equal("45", defaults.GetOriginalParameters(file, "PkgA")["TIMEOUT"]);
            Assert.Null(defaults.GetOriginalParameters(file, "Pkg"));

            Assert.True(defaults.SaveGeneralOriginalValuesToXMLFile("Timeouts", "General.xml", new Dictionary<string, string> { { "BootTimeout", "120" } }));
            // Sections follow the same first-save-wins rule: 999 is accepted without error, yet
            // 120 remains.
            Assert.True(defaults.SaveGeneralOriginalValuesToXMLFile("Timeouts", "General.xml", new Dictionary<string, string> { { "BootTimeout", "999" } }));
            Assert.Equal("120", defaults.GetOriginalParameters(Path.Combine(defaults.ProjectPath, "General.xml"), "Timeouts", true)["BootTimeout"]);

            // A file that can't be made is no success.
            defaults.ProjectPath = Path.Combine(Tools.NewFolder(), "missing");
            Assert.False(defaults.SaveOriginalValuesToXMLFile());
            Assert.False(defaults.SaveGeneralOriginalValuesToXMLFile("Timeouts", "General.xml", new Dictionary<string, string> { { "BootTimeout", "120" } }));
        }

        [Fact]
        public void DataProtectionRoundTrips()
        {
            string secret = DataProtection.EncryptString("p@ss word");
            Assert.NotEqual("p@ss word", secret);
            // The text must round-trip with its space and symbols intact. Input that is not valid
            // ciphertext decrypts to "" instead of throwing.
            Assert.Equal("p@ss word", DataProtection.DecryptString(secret));
            Assert.Equal("", DataProtection.DecryptString(Convert.ToBase64String(new byte[] { 1, 2, 3 })));
        }

        [Fact]
        public void FoldersAndFilesAreCopied()
        {
            string source = Tools.NewFolder();
            Directory.CreateDirectory(Path.Combine(source, "sub", "deeper"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "a");
            File.WriteAllText(Path.Combine(source, "b.log"), "b");
            File.WriteAllText(Path.Combine(source, "sub", "c.txt"), "c");
            File.WriteAllText(Path.Combine(source, "sub", "e.log"), "e");
            File.WriteAllText(Path.Combine(source, "sub", "deeper", "d.txt"), "d");

            string all = Path.Combine(Tools.NewFolder(), "all");
            DirectoryManager.DirectoryCopy(source, all, true, false);
            Assert.Equal("d", File.ReadAllText(Path.Combine(all, "sub", "deeper", "d.txt")));
            Assert.True(File.Exists(Path.Combine(all, "b.log")));
            string flat = Path.Combine(Tools.NewFolder(), "flat");
            // With subfolders off, the pattern still matches at every level, and all matches land
            // flat in the target. The .log files are skipped.
            DirectoryManager.DirectoryCopy(source, flat, false, false, "*.txt");
            Assert.Equal(new[] { "a.txt", "c.txt", "d.txt" }, Directory.GetFiles(flat).Select(Path.GetFileName).OrderBy(n => n));
            string tree = Path.Combine(Tools.NewFolder(), "tree");
            // TopDirectoryOnly with subfolders on keeps the tree and matches within each folder,
            // so sub holds only its own c.txt.
            DirectoryManager.DirectoryCopy(source, tree, true, false, "*.txt", SearchOption.TopDirectoryOnly);
            Assert.Equal(new[] { "c.txt" }, Directory.GetFiles(Path.Combine(tree, "sub")).Select(Path.GetFileName));

            string reports = Path.Combine(Tools.NewFolder(), "reports");
            Assert.True(General.CreateReportDirectories(reports));
            Assert.False(DirectoryManager.CheckSymlink(reports));
            string link = Path.Combine(Tools.NewFolder(), "link");
            // The link is made with ln, so this needs a host that has it.
            System.Diagnostics.Process.Start("ln", $"-s {source} {link}").WaitForExit();
            Assert.True(DirectoryManager.CheckSymlink(link));
            // A symlink target is replaced by a real, empty folder, so CheckSymlink then returns
            // false.
            Assert.True(General.CreateReportDirectories(link));
            Assert.False(DirectoryManager.CheckSymlink(link));
            Assert.Empty(Directory.GetFileSystemEntries(link));

            FileSystemUtils.CopyFile(Path.Combine(source, "a.txt"), reports, false);
            File.WriteAllText(Path.Combine(source, "a.txt"), "new");
            // With overwrite on, the earlier copy in the folder is replaced by the new text.
            FileSystemUtils.CopyFile(Path.Combine(source, "a.txt"), reports, true);
            Assert.Equal("new", File.ReadAllText(Path.Combine(reports, "a.txt")));
            Assert.StartsWith("1.0.0", FileSystemUtils.GetFileVersion(typeof(CMD).Assembly.Location));
            // A missing file gives an empty version string rather than an exception.
            Assert.Equal(string.Empty, FileSystemUtils.GetFileVersion(Path.Combine(reports, "none.dll")));
        }
    }
}
