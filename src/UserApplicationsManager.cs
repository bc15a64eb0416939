using System.Collections.Concurrent;
using System.ServiceModel;

namespace Utils
{
    /// <summary>
    /// Implements the service that track the user application
    /// created so we can get the user application address
    /// for direct communication
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class UserApplicationsManager : IUserApplicationsManager
    {
        /// <summary>
        /// The applications manager holds array for registered applications
        /// </summary>
        private readonly ConcurrentDictionary<int, string> _applications;

        /// <summary>
        /// Constructor 
        /// </summary>
        public UserApplicationsManager()
        {
            _applications = new ConcurrentDictionary<int, string>();
        }

        /// <summary>
        /// Register an application
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="address"></param>
        /// <returns></returns>
        public bool Register(int sessionId, string address)
        {
            // Registering an existing session overwrites its address, so the latest registration
            // wins.
            _applications[sessionId] = address;
            return true;
        }

        public bool Unegister(int sessionId)
        {
            string val = null;
            return _applications.TryRemove(sessionId, out val);
        }

        /// <summary>
        /// Get the address of given sessionId
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        public string GetApplicationAddress(int sessionId)
        {
            string address;
            if (!_applications.TryGetValue(sessionId, out address))
            {
                // An unknown session gives null, not an exception.
                return null;
            }
            return address;
        }
    }
}
