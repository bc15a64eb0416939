/*
 * Queries Windows Plug and Play devices through WMI and reports whether a device whose description
 * or caption contains a given name is present.
 */
using System;
using System.Linq;
using System.Management;
using System.Text;


namespace Utils
{
    public class DeviceUtils
    {
               
        /// <summary>
        /// With a non-empty name, every entity is searched and the first case-insensitive match
        /// decides: the result is false when its ConfigManagerErrorCode is 22 and true otherwise.
        /// For example, "usb" matches a caption "USB Root Hub". No match, or a null or empty name,
        /// returns false.
        /// </summary>
        public bool CheckIfDeviceExistence(string deviceName)
        {
            StringBuilder DeviceNames = new StringBuilder();

            ManagementObjectSearcher objSearcher;

            if (!string.IsNullOrEmpty(deviceName))
                objSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity ");
            else
                objSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode <> 0");


            using (objSearcher)
            {
                foreach (ManagementObject queryObj in objSearcher.Get())
                {
                    // Convert.ToString turns a missing property into an empty string and
                    // Convert.ToInt32 turns a missing error code into 0, so the ToLower calls
                    // below never receive null.
                    string descriptionValue = Convert.ToString(queryObj["Description"]);
                    string captionValue = Convert.ToString(queryObj["Caption"]);
                    string devicename = Convert.ToString(queryObj["Name"]);
                    int devicecode = Convert.ToInt32(queryObj["ConfigManagerErrorCode"]);
                    string status = Convert.ToString(queryObj["Status"]);

                    if (string.IsNullOrEmpty(deviceName))
                    {
                        if (!(devicecode == 28 | devicecode == 22))
                            DeviceNames.AppendFormat("{0}\n", devicename);
                    }
                    else if ((!string.IsNullOrEmpty(descriptionValue)) || (!string.IsNullOrEmpty(captionValue)))
                    {
                        // Checks if input device name exists or not
                        if (descriptionValue.ToLower().Contains(deviceName.ToLower()) || captionValue.ToLower().Contains(deviceName.ToLower()))
                        {
                            if (devicecode == 22)
                                return false;
                            else                            
                                return true;

                        }
                    }
                }
            }
            return false;
        }
    }
}
