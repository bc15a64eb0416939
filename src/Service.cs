using System;
using System.ServiceModel;

namespace Utils
{
    /// <summary>
    /// Gets or sets the name of the service that this class represents
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class ContractServiceNameAttribute : Attribute
    {
        /// <summary>
        /// Name of the service
        /// </summary>
        public string ServiceName { set; get; }
    }

    /// <summary>
    /// Fault details, including exception messages, are sent back to WCF clients.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class StartStopManager : IStartStop
    {
        /// <summary>
        /// AbortRequest
        /// </summary>
        public void AbortRequest()
        {
            // Only raises the notification; whatever reacts to it decides what aborting means.
            Notifications.OnNotifyEvent(new NotifyEventArgs(Utils.Notification.AbortRequest));
        }

        /// <summary>
        /// PauseRequest
        /// </summary>
        public void PauseRequest()
        {
            Notifications.OnNotifyEvent(new NotifyEventArgs(Utils.Notification.PauseRequest));
        }
    }
}
