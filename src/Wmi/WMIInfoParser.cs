/*
 * Turns WMI lookups into display strings for drivers, graphics, battery, BIOS and processor
 * details, delegating every query to the IWmi searcher given to the constructor. All queries
 * target the root\CIMV2 namespace, and an empty answer is reported as "Not found" instead of an
 * empty string. A driver version is read either from a signed-driver entry found by name or from
 * the file whose path a system-driver entry gives.
 */
using System;


namespace Utils.Wmi
{
    public class WMIInfoParser
    {
        /// <summary>
        /// May be null at construction; each lookup helper then throws NullReferenceException with
        /// its own message.
        /// </summary>
        readonly IWmi _infoSearcher;
        private const string NOT_FOUND_STRING = "Not found";

        public const string ROOT_SCOPE = @"root\CIMV2";
        public const string SOL_QUERY = "SELECT * FROM Win32_PnPSignedDriver";
        public const string GRAPHICS_QUERY = "select * from win32_videocontroller";
        public const string BATTERY_QUERY = "select * from Win32_Battery";
        public const string BIOS_QUERY = "SELECT * FROM Win32_BIOS";
        public const string GENERIC_SYSTEM32_QUERY = "SELECT * FROM Win32_SystemDriver";
        public const string OS_BITS_QUERY = "SELECT AddressWidth FROM Win32_Processor";


        private const string SOL_DRIVER_NAME = "SOL";
        public const string OS_Processor_QUERY = "SELECT Name FROM Win32_Processor";
        public const string OS_LogicalCPU_QUERY = "SELECT NumberOfLogicalProcessors FROM Win32_Processor";
        private const string MEI_DRIVER_NAME = "MEI";
        /// <summary>
        /// Same value as MEI_DRIVER_NAME, so MeiVersion and TexiVersion run identical lookups.
        /// </summary>
        private const string TEXI_DRIVER_NAME = "MEI";
        /// <summary>
        /// The % inside is kept in the LIKE pattern, where it matches any run of characters between
        /// e1 and express.
        /// </summary>
        private const string LAN_DRIVER_NAME = "e1%express";
        private const string FXVL_LAN_DRIVER_NAME = "e2%express";
        private const string BIOS_VERSION = "SMBIOSBIOSVersion";
        private const string OS_BITS = "AddressWidth";
        private const string Processor = "Name";
        private const string LogicalCPU = "NumberOfLogicalProcessors";

        public WMIInfoParser(IWmi wmiInfoSearcher)
        {
            _infoSearcher = wmiInfoSearcher;
        }
        /// <summary>
        /// freeQuery is run as written and fieldName is read from its results; with WMIInfoSearcher
        /// that is the first result where the field is non-null.
        /// </summary>
        string GetInfo(string freeQuery, string fieldName)
        {
            if (_infoSearcher == null)
            {
                throw new NullReferenceException("Searcher in WMI parser wasn't initilaized");
            }
            string info = _infoSearcher.GetWMIFreeQuery(ROOT_SCOPE, freeQuery, fieldName);
            if (string.IsNullOrEmpty(info))
            {
                return NOT_FOUND_STRING;
            }
            return info;

        }
        /// <summary>
        /// Scans every object returned by queryClass, which is a full query here, for a DeviceName
        /// containing driverName, and returns that object's DriverVersion.
        /// </summary>
        string GetDriverVersion(string queryClass, string driverName)
        {
            if (_infoSearcher == null)
            {
                throw new NullReferenceException("Searcher in WMI parser wasn't initilaized");
            }
            string info = _infoSearcher.GetFieldFromWMIObjectCollection(ROOT_SCOPE, queryClass, "DeviceName", driverName, "DriverVersion");
            if (string.IsNullOrEmpty(info))
            {
                return NOT_FOUND_STRING;
            }
            return info;

        }
        /// <summary>
        /// Looks up a Win32_SystemDriver whose name matches fieldName as a LIKE pattern and returns
        /// its PathName, the driver file's path.
        /// </summary>
        string GetWin32Info(string fieldName)
        {
            if (_infoSearcher == null)
            {
                throw new NullReferenceException("Searcher in WMI parser wasn't initilaized");
            }
            string info = _infoSearcher.GetFieldFromWMIQuery(ROOT_SCOPE, GENERIC_SYSTEM32_QUERY, "name", fieldName, "PathName");
            if (string.IsNullOrEmpty(info))
            {
                return NOT_FOUND_STRING;
            }
            return info;

        }
        public string SOLDriverVersion
        {
            get
            {
                return GetDriverVersion(SOL_QUERY, SOL_DRIVER_NAME);
            }
        }

        public string GfxDriverVersion
        {
            get
            {
                return GetInfo(GRAPHICS_QUERY, "DriverVersion");
            }
        }
        public string GfxDriverDescription
        {
            get
            {
                return GetInfo(GRAPHICS_QUERY, "Description");
            }
        }

        public string GfxDriverName
        {
            get
            {
                // Processor holds "Name", so this reads the video controller's Name property.
                return GetInfo(GRAPHICS_QUERY, Processor);
            }
        }

        public string EstimatedChargeRemaining
        {
            get
            {
                return GetInfo(BATTERY_QUERY, "EstimatedChargeRemaining");
            }
        }

        /// <summary>
        /// If no driver is found, the path is "Not found"; with WMIInfoSearcher no such file
        /// exists, so the version is empty and "Not found" is returned again.
        /// </summary>
        public string LanVersion
        {
            get
            {
                string path = GetWin32Info(LAN_DRIVER_NAME);
                // No null check is needed here, because GetWin32Info has already thrown if the
                // searcher is null.
                string version = _infoSearcher.FindVersionByFilePath(path);
                if (string.IsNullOrEmpty(version))
                {
                    return NOT_FOUND_STRING;
                }
                return version;

            }
        }

        public string FXVLLanVersion
        {
            get
            {
                string path = GetWin32Info(FXVL_LAN_DRIVER_NAME);
                string version = _infoSearcher.FindVersionByFilePath(path);
                if (string.IsNullOrEmpty(version))
                {
                    return NOT_FOUND_STRING;
                }
                return version;

            }
        }
        public string MeiVersion
        {
            get
            {
                string path = GetWin32Info(MEI_DRIVER_NAME);
                string version = _infoSearcher.FindVersionByFilePath(path);
                if (string.IsNullOrEmpty(version))
                {
                    return NOT_FOUND_STRING;
                }
                return version;

            }
        }
        public string TexiVersion
        {
            get
            {
                string path = GetWin32Info(TEXI_DRIVER_NAME);
                string version = _infoSearcher.FindVersionByFilePath(path);

                if (string.IsNullOrEmpty(version))
                {
                    return NOT_FOUND_STRING;
                }
                return version;

            }
        }
        public string BiosVersion
        {
            get
            {
                return GetInfo(BIOS_QUERY, BIOS_VERSION);
            }
        }

        public string OsBits
        {
            get
            {
                // Comes back as text, for example "64".
                return GetInfo(OS_BITS_QUERY, OS_BITS);
            }
        }

        public string OsProcessor
        {
            get
            {
                return GetInfo(OS_Processor_QUERY, Processor);
            }
        }

        public string OsLogicalCPU
        {
            get
            {
                // Comes back as text, not as a number.
                return GetInfo(OS_LogicalCPU_QUERY, LogicalCPU);
            }
        }

    }
}
