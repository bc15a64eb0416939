/*
 * Controls Windows services on another machine through WMI, using the root\cimv2 namespace at the
 * given IP with the given credentials. Each call binds a Win32_Service object by its escaped name
 * and attaches a fresh scope built from one cached set of connection options. StartService first
 * forces the start mode to Automatic through ChangeServiceStartupType and turns its
 * ArgumentException into "ServiceNotFound". WaitForServiceStatus polls GetServiceStatus until the
 * wanted state appears or the retries run out.
 */
using System;
using System.Management;
using System.Threading;

namespace Utils
{
    public class RemoteWinServiceManager
	{
		private string _machineIp;
		private string _userName;
        private string _password;
		
		private ConnectionOptions _connectionOptions;
		/// <summary>
		/// Created on first use and then reused by every scope; the credentials come from the
		/// fields set in the constructor.
		/// </summary>
		private ConnectionOptions ConnectionOptions
		{
			get
			{
				if (_connectionOptions == null)
				{
					_connectionOptions = new ConnectionOptions();
					_connectionOptions.EnablePrivileges = true;
					_connectionOptions.Username = _userName;
					_connectionOptions.Password = _password;
				}
				return _connectionOptions;
			}
		}

		private ManagementScope ManagementScope
		{
            get { return new ManagementScope(string.Format("\\\\{0}\\root\\cimv2", _machineIp), ConnectionOptions); }
		}

		/// <summary>
		/// Turns a WMI error whose message is "not found", ignoring case and surrounding spaces,
		/// into the string "ServiceNotFound"; any other exception is thrown again.
		/// </summary>
		private static string HandleServiceCommunicationError(Exception ex)
		{
			if (ex.Message.ToLower().Trim() == "not found")
				return "ServiceNotFound";
			else
				throw ex;
		}

		/// <summary>
		/// Escapes backslashes before single quotes so the name can sit inside '...' in a WQL path
		/// or query: a\b'c becomes a\\b\'c. Doing quotes first would double the backslash added for
		/// the quote.
		/// </summary>
		private static string EscapeWqlValue(string value)
		{
			if (value == null)
				return value;
			return value.Replace("\\", "\\\\").Replace("'", "\\'");
		}

		public RemoteWinServiceManager(string remoteMachineIP, string remoteMachineAdminUserName, string remoteMachineAdminpassword)
		{
			// Initialize the member objects
			_machineIp = remoteMachineIP;
			_userName = remoteMachineAdminUserName;
			_password = remoteMachineAdminpassword;
		}

		public string StopService(string serviceName)
		{
			using (ManagementObject serviceObject = new ManagementObject(new ManagementPath(string.Format("Win32_Service.Name='{0}'", EscapeWqlValue(serviceName)))))
			{
				serviceObject.Scope = ManagementScope;

				try
				{
					// ReturnValue is the numeric code reported by the WMI method, handed back as a
					// string.
					return serviceObject.InvokeMethod("StopService", null, null)["ReturnValue"].ToString();
				}
				catch (Exception ex)
				{
					return HandleServiceCommunicationError(ex);
				}
			}
		}

		/// <summary>
		/// Returns true only when the current mode differs and ChangeStartMode was invoked. It
		/// returns false when the mode already matches or the call fails with "not found". A query
		/// that finds no service throws ArgumentException.
		/// </summary>
		public bool ChangeServiceStartupType(string serviceName, string newStartupType)
		{
			using (ManagementObject serviceObject = new ManagementObject(new ManagementPath(string.Format("Win32_Service.Name='{0}'", EscapeWqlValue(serviceName)))))
			{
				serviceObject.Scope = ManagementScope;

				SelectQuery query = new SelectQuery(string.Format("select * from Win32_Service where Name='{0}'", EscapeWqlValue(serviceName)));
				using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(ManagementScope, query))
				{
					searcher.Query = query;

					ManagementBaseObject service = null;
					foreach (ManagementBaseObject svc in searcher.Get())
					{
						service = svc;
						break;
					}
					if (service == null)
						throw new ArgumentException(String.Format("serviceName {0} not found", serviceName));

					// WMI reports the automatic mode as "Auto", the name ChangeStartMode takes is "Automatic".
					string startMode = service["StartMode"].ToString();
					if (!(startMode == "Auto" ? "Automatic" : startMode).Equals(newStartupType, StringComparison.CurrentCultureIgnoreCase))
					{
						try
						{
							ManagementBaseObject inputStartupType = serviceObject.GetMethodParameters("ChangeStartMode");
							inputStartupType["StartMode"] = newStartupType;
							serviceObject.InvokeMethod("ChangeStartMode", inputStartupType, null);
							return true;
						}
						catch (Exception ex)
						{
							// The mapped string is discarded; errors other than "not found" are
							// rethrown by HandleServiceCommunicationError and leave the method.
							HandleServiceCommunicationError(ex);
							return false;
						}
					}
					else
						return false;	// The service Startup Type was already in the desired Startup Type
				}
			}
		}

        public bool CheckServiceExistance(string serviceName)
		{
			using (ManagementObject serviceObject = new ManagementObject(new ManagementPath(string.Format("Win32_Service.Name='{0}'", EscapeWqlValue(serviceName)))))
			{
				serviceObject.Scope = ManagementScope;

				SelectQuery query = new SelectQuery(string.Format("select * from Win32_Service where Name='{0}'", EscapeWqlValue(serviceName)));
				using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(ManagementScope, query))
				{
					searcher.Query = query;

					ManagementBaseObject service = null;
					foreach (ManagementBaseObject svc in searcher.Get())
					{
						service = svc;
						break;
					}

					return service != null;
				}
			}
		}

		public string StartService(string serviceName)
		{
			// Forces the start mode to Automatic before starting, and keeps it set even if the
			// start fails. A service that does not exist is reported as such.
			try
			{
				ChangeServiceStartupType(serviceName, "Automatic");
			}
			catch (ArgumentException)
			{
				return "ServiceNotFound";
			}

			using (ManagementObject serviceObject = new ManagementObject(new ManagementPath(string.Format("Win32_Service.Name='{0}'", EscapeWqlValue(serviceName)))))
			{
				serviceObject.Scope = ManagementScope;

				try
				{
					return serviceObject.InvokeMethod("StartService", null, null)["ReturnValue"].ToString();
				}
				catch (Exception ex)
				{
					return HandleServiceCommunicationError(ex);
				}
			}
		}

		/// <summary>
		/// Parses the WMI State text into ServiceStatus by member name. A missing service, a failed
		/// connection or a state with no matching member all give Unknown.
		/// </summary>
		public ServiceStatus GetServiceStatus(string serviceName)
		{
			using (ManagementObject serviceObject = new ManagementObject(new ManagementPath(string.Format("Win32_Service.Name='{0}'", EscapeWqlValue(serviceName)))))
			{
				serviceObject.Scope = ManagementScope;

				try
				{
					return (ServiceStatus)Enum.Parse(typeof(ServiceStatus), serviceObject.Properties["State"].Value.ToString());
				}
				catch
				{
					return ServiceStatus.Unknown;
				}
			}
		}


		/// <summary>
		/// Checks up to noOfRetries + 1 times, sleeping between checks. With 3 retries and 500 ms
		/// it reads the state at most four times and sleeps at most 1500 ms. Each retry is a
		/// recursive call, so the retry count also sets the call depth.
		/// </summary>
		public bool WaitForServiceStatus(string serviceName, ServiceStatus targetStatus, int noOfRetries, int delayBetweenRetriesInMilliSec)
		{
			ServiceStatus status = GetServiceStatus(serviceName);
			if (status != targetStatus && noOfRetries == 0)
				return false;
			else if(status != targetStatus)
			{
				noOfRetries--;
				Thread.Sleep(delayBetweenRetriesInMilliSec);
				return WaitForServiceStatus(serviceName, targetStatus, noOfRetries, delayBetweenRetriesInMilliSec);
			}
			return true;
		}
	}
}
