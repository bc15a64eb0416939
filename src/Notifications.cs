/*
 * Provides a process-wide static event that any code can raise with a Notification; handlers
 * receive a null sender.
 */
using System;

namespace Utils
{
    public class NotifyEventArgs : EventArgs
    {
        public NotifyEventArgs(Notification n)
        {
            Notification = n;
        }
        public Notification Notification { get; set; }


    }
    public class Notifications
    {
        public static event EventHandler<NotifyEventArgs> NotifyEvent;

        public static void OnNotifyEvent(NotifyEventArgs e)
        {
            // The local copy prevents a null call if another thread empties the handler list after
            // the check.
            EventHandler<NotifyEventArgs> handler = NotifyEvent;
            if (handler != null)
            {
                handler(null, e);
            }
        }
        public static void RemoveEventHandlers()
        {
            NotifyEvent = null;
        }
    }
}
