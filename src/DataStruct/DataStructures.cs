/*
 * Defines XML-serializable shapes for device status codes and per-platform power settings, and
 * loads each from the file AppConfig names through a lazily created singleton.
 * PlatformDevicesStatusCode fills its list in its private constructor, while
 * PowerSettings.Instance uses the list returned by XmlUtils.Deserialize as the instance itself.
 * Both guard first creation with double-checked locking on a static lock, so each file is read
 * once per process, on the first Instance access, and later changes to the file are not picked up.
 * GetPlatfromSettings then picks one platform's entry from the loaded power settings, falling back
 * to an unnamed default entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Utils.Configuration;

namespace Utils.DataStruct
{
    [XmlRootAttribute(ElementName ="StatusCode")]
    public class StatusCode
    {
        [XmlElement(ElementName ="Code")]
        public int Code { get; set; }
        [XmlElement(ElementName ="Description")]
        public string Description { get; set; }
    }

    [XmlRootAttribute(ElementName ="StatusCodes")]
    public class StatusCodes : List<StatusCode> { }

    public class PlatformDevicesStatusCode
    {
        private static PlatformDevicesStatusCode _singleton = null;
        private static object _lock = new object();
        private List<StatusCode> _statusCodes;

        public static PlatformDevicesStatusCode Instance
        {
            get
            {
                // The outer test avoids taking the lock once the instance exists; the inner test
                // stops two threads that both saw null from loading the file twice.
                if (_singleton == null)
                {
                    lock (_lock)
                    {
                        if (_singleton == null)
                        {
                            _singleton = new PlatformDevicesStatusCode();
                        }
                    }
                }

                return _singleton;
            }
        }

        private PlatformDevicesStatusCode()
        {
            GetPlatformDevicesStatusCode();
        }

        public List<StatusCode> StatusCodes
        { get { return this._statusCodes; } }

        private void GetPlatformDevicesStatusCode()
        {
            string deviceErrorResponsePath = AppConfig.PlatformDevicesStatusCodesFile;
            StatusCodes codes = XmlUtils.Deserialize<StatusCodes>(deviceErrorResponsePath);
            this._statusCodes = codes;
        }
    }

    [XmlRoot("PowerSetting")]
    public class PowerSetting
    {
        [XmlElement(ElementName = "Platform")]
        public string Platform { get; set; }
        [XmlElement(ElementName = "ReadMethod")]
        public PowerSettingsReadMethod ReadMethod { get; set; }
        [XmlElement(ElementName = "RegisterValue")]
        public string RegisterValue { get; set; }
        [XmlElement(ElementName = "Bus")]
        public string Bus { get; set; }
        [XmlElement(ElementName = "Device")]
        public string Device { get; set; }
        [XmlElement(ElementName = "Function")]
        public string Function { get; set; }
        [XmlElement(ElementName = "Offset")]
        public string Offset { get; set; }
        /// <summary>
        /// Serialized as a StateParameters element that wraps one StateParameter element per item.
        /// </summary>
        [XmlArray("StateParameters")]
        [XmlArrayItem("StateParameter")]
        public List<StateParameter> StateParameters { get; set; }
    }

    [Serializable()]
    public class StateParameter
    {
        [XmlAttribute("name")]
        public StateParametersType name { get; set; }
        [XmlAttribute("value")]
        public string value { get; set; }
    }

    [XmlRoot("PowerSettings")]
    public class PowerSettings : List<PowerSetting>
    {
        private static object _lock = new object();
        private static PowerSettings _singleton = null;
        private object _parameterLock;
        public static PowerSettings Instance
        {
            get
            {
                if (_singleton == null)
                {
                    lock (_lock)
                    {
                        if (_singleton == null)
                        {
                            _singleton = XmlUtils.Deserialize<PowerSettings>(AppConfig.PowerSettingsXML);
                        }
                        return _singleton;
                    }
                }
                else { return _singleton; }
            }
        }
        private PowerSettings()
        {
            this._parameterLock = new object();
        }
        /// <summary>
        /// Returns the first entry whose Platform equals platformName exactly, with ordinal and
        /// case-sensitive comparison. Failing that, it returns the first entry with no Platform as
        /// the default, and null when neither exists. The search runs over the shared instance
        /// loaded by Instance.
        /// </summary>
        public PowerSetting GetPlatfromSettings(string platformName)
        {
            PowerSetting PlatformSettings = new PowerSetting();
            PlatformSettings = _singleton.FirstOrDefault(x => x.Platform != null && x.Platform.Equals(platformName));
            if (PlatformSettings == null)
            {
                PlatformSettings = _singleton.FirstOrDefault(x => string.IsNullOrEmpty(x.Platform));
            }
            return PlatformSettings;
        }
    }
}
