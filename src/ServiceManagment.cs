/*
 * Changes, starts, stops and queries Windows services. ChangeServiceStartupType reads the current
 * start mode with a WQL query. Only when that mode differs does it call the WMI ChangeStartMode
 * method on the service object. The remaining methods use ServiceController.
 * HandleServiceCommunicationError decides whether a failed ChangeStartMode call is absorbed or
 * rethrown.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Management;

namespace Utils
{
    public static class ServiceManagment
    {
        public static bool ChangeServiceStartupType(string serviceName, ServiceStartMode newStartupType)
        {
            // Backslashes and single quotes are escaped for the quoted WQL literals below. A null
            // name becomes an empty one, so the lookup finds nothing and ends in the not-found
            // ArgumentException.
            string escapedName = (serviceName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            using (var serviceObject = new ManagementObject(new ManagementPath(string.Format("Win32_Service.Name='{0}'", escapedName))))
            {
                using (var search = new ManagementObjectSearcher(new SelectQuery(string.Format("select * from Win32_Service where Name='{0}'", escapedName))))
                {
                    ManagementBaseObject item = null;
                    // Only the first match is used.
                    foreach (var service in search.Get())
                    {
                        item = service;
                        break;
                    }

                    if (item == null)
                    {
                        throw new ArgumentException(string.Format("serviceName {0} not found", serviceName));
                    }

                    // The current StartMode text, with WMI's "Auto" read as "Automatic", is compared
                    // to the enum name ignoring case. When they already match nothing is changed and
                    // false is returned.
                    string startMode = item["StartMode"].ToString();
                    if (!(startMode == "Auto" ? "Automatic" : startMode).Equals(newStartupType.ToString(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        try
                        {
                            ManagementBaseObject inParams = serviceObject.GetMethodParameters("ChangeStartMode");

                            // Set new service start mode.
                            inParams["StartMode"] = newStartupType;

                            // Invoke the method.
                            serviceObject.InvokeMethod("ChangeStartMode", inParams, null);
                            return true;
                        }
                        catch (Exception ex)
                        {
                            // An error whose message is "not found" is absorbed, and the method
                            // goes on to return false. Any other error is rethrown to the caller.
                            HandleServiceCommunicationError(ex);
                        }
                    }
                    return false;
                }
            }
        }

        public static bool StartService(string serviceName, TimeSpan timeout)
        {
            using (var service = new ServiceController(serviceName))
            {
                // Start is issued only from Stopped; a service that is already starting or running
                // is just waited on. WaitForStatus throws System.ServiceProcess.TimeoutException
                // when the timeout passes.
                if (service.Status == ServiceControllerStatus.Stopped)
                    service.Start();

                service.WaitForStatus(ServiceControllerStatus.Running, timeout);

                if (service.Status != ServiceControllerStatus.Running)
                    return false;

                return true;
            }
        }

        public static bool StopService(string serviceName, TimeSpan timeout)
        {
            using (var service = new ServiceController(serviceName))
            {
                // Stop is sent whatever the current state. ServiceController throws
                // InvalidOperationException when the service cannot be stopped, for example when
                // it is already stopped.
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                if (service.Status != ServiceControllerStatus.Stopped)
                    return false;

                return true;
            }
        }

        public static ServiceControllerStatus GetServiceStatus(string serviceName)
        {
            // Names match ignoring case. With no matching service, FirstOrDefault returns null and
            // reading Status throws, so ServiceExists can be checked first.
            return ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.Equals(serviceName, StringComparison.OrdinalIgnoreCase)).Status;
        }

        public static bool ServiceExists(string serviceName)
        {
            return ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.Equals(serviceName, StringComparison.OrdinalIgnoreCase)) != null;
        }
        /// <summary>
        /// Compares the trimmed, lowercased message with "not found". A match returns
        /// "ServiceNotFound"; anything else is rethrown.
        /// </summary>
        private static string HandleServiceCommunicationError(Exception ex)
        {
            if (ex.Message.ToLower().Trim().Equals("not found"))
                return "ServiceNotFound";
            else
                throw ex;
        }
    }
}
