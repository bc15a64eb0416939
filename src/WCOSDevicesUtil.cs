using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils
{
    public class WCOSDevicesUtil
    {
        private static readonly ILog _debugLog = LogManager.GetLogger(typeof(WCOSDevicesUtil));

        /// <summary>
        /// Parses a text device listing; a block starts at an "Instance ID" line and the later
        /// fields are taken only in the fixed order shown, so a missing or reordered field leaves
        /// the rest null.
        /// </summary>
        public static List<DeviceInfo> GetDevicesInfo(string devices)
        {
            // Empty input throws, but text with no devices returns an empty list and only logs.
            if (string.IsNullOrEmpty(devices))
            {
                _debugLog.Error("devices text empty");
                throw new Exception("devices text empty");
            }

            // Splits only on Environment.NewLine, so lines ending in a bare LF stay joined.
            string[] devicesLines = devices.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            List<DeviceInfo> infos = new List<DeviceInfo>();
            int i = 0;
            while(i < devicesLines.Length)
            {
                if(devicesLines[i].Contains("Instance ID"))
                {
                    DeviceInfo info = new DeviceInfo();
                    info.InstanceID = GetValue(devicesLines[i]);
                    i++;
                    if(i < devicesLines.Length && devicesLines[i].Contains("Device Description"))
                    {
                        info.DeviceDescription = GetValue(devicesLines[i]);
                        i++;
                    }
                    if (i < devicesLines.Length && devicesLines[i].Contains("Class Name"))
                    {
                        info.ClassName = GetValue(devicesLines[i]);
                        i++;
                    }
                    if (i < devicesLines.Length && devicesLines[i].Contains("Class GUID"))
                    {
                        info.ClassGUID = GetValue(devicesLines[i]);
                        i++;
                    }
                    if (i < devicesLines.Length && devicesLines[i].Contains("Manufacturer Name"))
                    {
                        info.ManufacturerName = GetValue(devicesLines[i]);
                        i++;
                    }
                    if (i < devicesLines.Length && devicesLines[i].Contains("Status"))
                    {
                        info.Status = GetValue(devicesLines[i]);
                        i++;
                    }
                    if (i < devicesLines.Length && devicesLines[i].Contains("Problem Code"))
                    {
                        info.ProblemCodeString = GetValue(devicesLines[i]);
                        info.ProblemCode = GetProblemCode(info.ProblemCodeString);
                        i++;
                    }
                    if (i < devicesLines.Length && devicesLines[i].Contains("Problem Status"))
                    {
                        info.ProblemStatus = GetValue(devicesLines[i]);
                        i++;
                    }
                    if (i < devicesLines.Length && devicesLines[i].Contains("Driver Name"))
                    {
                        info.DriverName = GetValue(devicesLines[i]);
                        i++;
                    }

                    infos.Add(info);
                }
                else
                {
                    i++;
                }
            }

            if(infos.Count == 0)
            {
                _debugLog.ErrorFormat("Input devices text does not contain info");
                _debugLog.InfoFormat("Input devices text content: {0}", devices);
            }

            return infos;
        }

        /// <summary>
        /// Text between the first and second colon, trimmed; a value with a colon of its own is cut
        /// short, e.g. "Time: 10:30" gives "10".
        /// </summary>
        private static string GetValue(string input)
        {
            string result = string.Empty;

            string[] parts = input.Split(new char[] { ':'});
            if(parts.Length > 1)
            {
                result = parts[1].Trim();
            }

            return result;
        }

        /// <summary>
        /// Leading integer of the text, e.g. "28 (0x1C)" gives 28; returns 0 if it isn't a number.
        /// </summary>
        private static int GetProblemCode(string input)
        {
            int result = 0;

            string[] parts = input.Split(new char[] { ' ' });

            if (parts.Length > 0)
            {
                int.TryParse(parts[0], out result);
            }

            return result;
        }

    }

    public class DeviceInfo
    {
        public string InstanceID { get; set; }
        public string DeviceDescription { get; set; }
        public string ClassName { get; set; }
        public string ClassGUID { get; set; }
        public string ManufacturerName { get; set; }
        public string Status { get; set; }

        public string ProblemCodeString { get; set; }

        public int ProblemCode { get; set; }
        public string ProblemStatus { get; set; }
        public string DriverName { get; set; }
    }
}
