using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utils.FIT;
using Utils.OutputResults;
using Utils.ResultsLog;
using Xunit;

namespace Utils.Tests
{
    public class FlowTests
    {
        /// <summary>
        /// The step has two answers. Answer 1 reads LanEnabled under IntegratedLan in the image
        /// file; "Yes" goes on to answer 2 and "No" ends in SUCCESS. Answer 2 reads LanPhy from the
        /// parameters object, and only "Intel" has an option.
        /// </summary>
        const string Sheet = @"<Config><StepsList>
  <Step><StepName>IntelIntegratedLan</StepName><AnswersList>
    <Answer Number=""1"" Source=""FIT""><Examinee>IntegratedLan; LanEnabled</Examinee><OptionsList>
      <Option PossibleResult=""Yes"" Next=""2"" /><Option PossibleResult=""No"" Next=""SUCCESS"" />
    </OptionsList></Answer>
    <Answer Number=""2"" Source=""PARAMETER""><Examinee>LanPhy</Examinee><OptionsList>
      <Option PossibleResult=""Intel"" Next=""SUCCESS"" />
    </OptionsList></Answer>
  </AnswersList></Step>
</StepsList></Config>";

        /// <summary>
        /// Answer 2's Examinee is looked up by this property's name, so it must stay LanPhy.
        /// </summary>
        public class Registers
        {
            public string LanPhy { get; set; }
        }

        [Fact]
        public void TestFlowFollowsTheImageAndTheParameters()
        {
            string folder = Tools.NewFolder();
            string sheet = Path.Combine(folder, "flow.xml");
            File.WriteAllText(sheet, Sheet);
            string image = Path.Combine(folder, "image.xml");
            // LanEnabled is "Yes" here, so every run below goes on to answer 2.
            File.WriteAllText(image, @"<FlashImageTool><IntegratedLan><LanEnabled value=""Yes"" /></IntegratedLan></FlashImageTool>");

            IResultLogger logger = new RecordsLogger();
            Assert.True(new TestFlow(sheet, FitStepsName.StepsName.IntelIntegratedLan, image, new Registers { LanPhy = "Intel" }).Exec(ref logger));
            Assert.Contains(((IResultReader)logger).Records, r => r.Action == "Trying to get value of IntegratedLan LanEnabled" && r.Result == "Value is Yes");
            Assert.Contains(((IResultReader)logger).Records, r => r.Result == "Value is Intel");

            // Each run gets a fresh logger, so Records.Last belongs to that run alone.
            logger = new RecordsLogger();
            // A value with no matching option fails the step, and "Answer is not correct" is its
            // last record.
            Assert.False(new TestFlow(sheet, FitStepsName.StepsName.IntelIntegratedLan, image, new Registers { LanPhy = "Other" }).Exec(ref logger));
            Assert.Equal("Answer is not correct", ((IResultReader)logger).Records.Last().Result);

            logger = new RecordsLogger();
            // The sheet holds no WakeOnWirelessLAN step, so Exec returns false, here with no
            // parameters object at all.
            Assert.False(new TestFlow(sheet, FitStepsName.StepsName.WakeOnWirelessLAN, image, null).Exec(ref logger));
        }

        [Fact]
        public void StepCommunicatorStoresAndServesValues()
        {
            var me = TestStepCommunicator.Me;
            // Me is one shared instance, so values left by earlier runs are cleared first.
            me.Clear();
            // Setting the same field and block again keeps the earlier values too, and the indexer
            // serves the newest.
            me["Version", "Block1"] = new TestStepCommunicator.FieldInfo("1.0", typeof(string));
            me["Version", "Block1"] = new TestStepCommunicator.FieldInfo("2.0", typeof(string));
            me["Version", "Block1"] = new TestStepCommunicator.FieldInfo("3.0", typeof(string));
            Assert.Equal("3.0", me["Version", "Block1"].FieldValueString);
            // With no index the command serves the oldest value, with 2 the second and with 0 the
            // newest. Spaces around the arguments are ignored.
            Assert.Equal("1.0", me.GetValueByPackageCommand("!GetValue(Block1, Version)!", typeof(string)));
            Assert.Equal("2.0", me.GetValueByPackageCommand("!GetValue( Block1 , Version , 2 )!", typeof(string)));
            Assert.Equal("3.0", me.GetValueByPackageCommand("!GetValue(Block1, Version, 0)!", typeof(string)));
            // A trailing "?" makes the field optional, so a missing one yields "". With "!" a
            // missing field throws.
            Assert.Equal("", me.GetValueByPackageCommand("!GetValue(Block1, Missing)?", typeof(string)));
            Assert.Throws<Exception>(() => me.GetValueByPackageCommand("!GetValue(Block1, Missing)!", typeof(string)));
            Assert.Throws<KeyNotFoundException>(() => me["Missing", "Block1"]);

            Assert.Equal("!GetValue(Block1, Version, 2)!", me.BuildParameterValue(new[] { "Block1", "Version", "2" }));
            // A parameter built without an index parses back with index "0".
            Assert.Equal(new[] { "Block1", "Version", "0" }, me.ParseParamterValue(me.BuildParameterValue(new[] { "Block1", "Version" })));
            Assert.Equal("Timeout", me.ParsePakageParameterValue(me.BuildPakageParameterValue("Timeout")));

            // The name is trimmed before it is looked up.
            Assert.True(me.ContainsFieldByName(" Version "));
            // After this Remove the indexer serves "2.0".
            me.Remove("Version", "Block1", 1);
            Assert.Equal("2.0", me["Version", "Block1"].FieldValueString);
            me.Clear();
            Assert.False(me.ContainsFieldByName("Version"));
        }

        [Fact]
        public void OutputResultsBecomeXml()
        {
            var results = new OutputResultsCreator<string> { { "Version", "1.2" }, { "Status", "OK" } };
            // "\r" is dropped so the expected text holds under either line ending.
            Assert.Equal("<TestBlockResult>\n  <result name=\"Version\">1.2</result>\n  <result name=\"Status\">OK</result>\n</TestBlockResult>", results.Xml.Replace("\r", ""));
            // SetError replaces the results already added, so only the error element remains.
            results.SetError(7, "tool failed");
            Assert.Equal("<TestBlockResult>\n  <error id=\"7\">tool failed</error>\n</TestBlockResult>", results.Xml.Replace("\r", ""));
        }

        [Fact]
        public void ParseStringFindsValuesAndLines()
        {
            IParseString parser = new ParseString();
            var info = new ParseString();
            // The key matches regardless of case, and the value comes back without the line break
            // after it.
            Assert.Equal("11.8.50.3399", info.parseInfoOutput("FW Version: 11.8.50.3399\r\nBIOS: Not Available\r\n", "fw version:"));
            // "Not Available" and a missing key both come back as "N/A".
            Assert.Equal("N/A", info.parseInfoOutput("FW Version: 11.8\nBIOS: Not Available", "BIOS:"));
            Assert.Equal("N/A", info.parseInfoOutput("FW Version: 11.8", "Missing:"));

            // Every line but the last ends in "\r\r\n". Head, Tail and Range still end each line
            // they return with it.
            string text = string.Join("\r\r\n", "one", "two", "three", "four");
            Assert.Equal(4, parser.LineAmount(text));
            Assert.Equal("one\r\r\ntwo\r\r\nthree\r\r\n", parser.Head(text, 3));
            Assert.Equal("one\r\r\n", parser.Head(text, 1));
            Assert.Equal("three\r\r\nfour\r\r\n", parser.Tail(text, 2));
            // Range is 1-based and includes both ends, so 2 to 4 gives lines two, three and four.
            Assert.Equal("two\r\r\nthree\r\r\nfour\r\r\n", parser.Range(text, 2, 4));
            Assert.Equal("two\r\r\n", parser.Range(text, 2, 2));
            // A reversed range, an end past the last line and a head of 0 lines all throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => parser.Range(text, 3, 2));
            Assert.Throws<ArgumentException>(() => parser.Range(text, 3, 5));
            Assert.Throws<ArgumentException>(() => parser.Head(text, 0));
            // Only lines holding the string are returned, cut at its first match. For "o", "one"
            // gives no entry because "o" is its first character.
            Assert.Equal(new[] { "wo", "hree" }, parser.LinesAfterString(text, "t"));
            Assert.Equal(new[] { "tw", "f" }, parser.LinesBeforeString(text, "o"));
            // The search string is dropped, but all that follows it is kept, here "=b". A missing
            // string gives "".
            Assert.Equal("=b", parser.AfterString("a=b", "a"));
            Assert.Equal("", parser.AfterString("a=b", "c"));
            Assert.Equal("a", parser.BeforeString("a=b", "="));
            Assert.True(parser.Contains("abc", "b"));

            var sb = new System.Text.StringBuilder("a=1\nlonger=2\nno sign\n");
            // Keys are padded to the longest key plus one space, so "a" takes 7 places to match
            // "longer". Lines without "=" stay as they are, and the lines come back split by
            // Environment.NewLine.
            ParseString.AlignKeyValuePairSB(ref sb);
            Assert.Equal(new[] { "a      =   1", "longer =   2", "no sign" }, sb.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            // Only the "$(" and ")" around the name are removed.
            Assert.Equal("Timeout", ParseString.RemoveCharsFromString("$(Timeout)"));
            // The index is 0-based over every "v" element. One past the last throws
            // NullReferenceException.
            Assert.Equal("b", ParseString.GetXMLNodeValue("<r><v>a</v><v>b</v></r>", "v", 1));
            Assert.Throws<NullReferenceException>(() => ParseString.GetXMLNodeValue("<r><v>a</v></r>", "v", 1));
        }

        [Fact]
        public void DevicesInfoIsReadFromItsBlocks()
        {
            string nl = Environment.NewLine;
            // A blank line separates the devices. Only the second block has Problem Code and
            // Driver Name lines.
            string text = "Instance ID: PCI\\VEN_8086" + nl + "Device Description: Ethernet" + nl + "Class Name: Net" + nl + "Status: Started" + nl + nl +
                          "Instance ID: USB\\ROOT" + nl + "Device Description: Hub" + nl + "Status: Problem" + nl + "Problem Code: 28 (CM_PROB_FAILED_INSTALL)" + nl + "Driver Name: usbhub.inf";
            List<DeviceInfo> devices = WCOSDevicesUtil.GetDevicesInfo(text);
            Assert.Equal(2, devices.Count);
            Assert.Equal("PCI\\VEN_8086", devices[0].InstanceID);
            Assert.Equal("Net", devices[0].ClassName);
            // A block with no Problem Code line reads as 0, and "28 (CM_PROB_FAILED_INSTALL)"
            // reads as 28.
            Assert.Equal(0, devices[0].ProblemCode);
            Assert.Equal("Hub", devices[1].DeviceDescription);
            Assert.Equal(28, devices[1].ProblemCode);
            Assert.Equal("usbhub.inf", devices[1].DriverName);
            // Text with no device block gives an empty list, but an empty string throws.
            Assert.Empty(WCOSDevicesUtil.GetDevicesInfo("nothing here"));
            Assert.Throws<Exception>(() => WCOSDevicesUtil.GetDevicesInfo(""));
        }

        [Fact]
        public void CommandLineOptionsMatchTheirArguments()
        {
            bool verbose = false;
            string taken = null;
            var simple = new CommandLine.SimpleOption("v", "verbose", () => verbose = true);
            var value = new CommandLine.StringValueOption("file", "input file", v => taken = v);
            // IsMatch looks through every argument, and both "-" and "/" mark an option. A match
            // runs the option's action at once.
            Assert.True(simple.IsMatch(new[] { "-file", "a.xml", "/v" }));
            Assert.True(verbose);
            // Neither "--v" nor a bare "v" is taken for "v".
            Assert.False(simple.IsMatch(new[] { "--v", "v" }));
            Assert.True(value.IsMatch(new[] { "/v", "-file", "a.xml" }));
            Assert.Equal("a.xml", taken);
            Assert.Equal("a.xml", value.Value);
            // An option that needs a value fails when it is the last argument.
            Assert.False(value.IsMatch(new[] { "/v", "-file" }));
        }

        [Fact]
        public void SmallHelpersConvertEncodeAndCompare()
        {
            Assert.Equal(1500, UnitConversion.ConvertSecToMilliSec(1.5));
            Assert.Equal(1.5, UnitConversion.ConvertMilliSecToSec(1500));
            Assert.Equal(-500, UnitConversion.ConvertMilliSecToSec(-500));
            Assert.Equal(42, UnitConversion.IntParse("42"));
            // A number outside Int32 range gives 0 instead of throwing.
            Assert.Equal(0, UnitConversion.IntParse("3000000000"));
            Assert.False(UnitConversion.DoubleTryParse("x", out double parsed));

            // Each of * ! - ' ( ) . becomes "%" followed by two upper-case hex digits.
            Assert.Equal("a%2Ab%21c%2Dd%27%28e%29%2Ef", SpecialUriEncoder.EncodeUriUnescapedCharacters("a*b!c-d'(e).f"));
            // Control characters other than tab and line feed are dropped. So is U+FFFF, which XML
            // 1.0 does not allow.
            Assert.Equal("a\tb\nc", XmlSanitization.Sanitize("a\u0001\tb\nc\uFFFF"));
            // A surrogate pair is kept whole, but a lone surrogate is dropped.
            Assert.Equal("a\U0001F600b", XmlSanitization.Sanitize("a\U0001F600b\uD800"));

            var one = new EnumObject<int>("One", 1);
            // Equality and the hash code rest on both the name and the value, and ToString gives
            // the name.
            Assert.Equal(new EnumObject<int>("One", 1), one);
            Assert.NotEqual(new EnumObject<int>("One", 2), one);
            Assert.Equal(new EnumObject<int>("One", 1).GetHashCode(), one.GetHashCode());
            Assert.Equal("One", one.ToString());

            // Unix time counts seconds in UTC and converts both ways.
            Assert.Equal(new DateTime(2021, 1, 1, 0, 0, 0, DateTimeKind.Utc), DateTimeUtils.UnixTimeToDateTime(1609459200));
            Assert.Equal(1609459200u, DateTimeUtils.DateTimeToUnixTime(new DateTime(2021, 1, 1, 0, 0, 0, DateTimeKind.Utc)));
            Assert.Matches(@"^\d{8}_\d{6}$", DateTimeUtils.GetTimestamp());

            // Loopback and 10.x addresses count as valid. 100.64.x, IPv6, empty and unparsable
            // text count as invalid.
            Assert.False(IPUtility.IsInvalidIPAddress("127.0.0.1"));
            Assert.False(IPUtility.IsInvalidIPAddress("10.255.1.1"));
            Assert.True(IPUtility.IsInvalidIPAddress("100.64.1.1"));
            Assert.True(IPUtility.IsInvalidIPAddress("::1"));
            Assert.True(IPUtility.IsInvalidIPAddress(""));
            Assert.True(IPUtility.IsInvalidIPAddress("not an address"));
        }
    }
}
