namespace Utils
{
    public class NotificationUtilities
    {
        private static Notifications _Notifications;
        /// <summary>
        /// Created lazily on first read; not thread-safe, so two first readers may get different
        /// instances.
        /// </summary>
        public static Notifications notifications
        {
            get
            {
                if (_Notifications == null)
                {
                    _Notifications = new Notifications();
                }
                return _Notifications;
            }
            set
            {
                _Notifications = value;
            }
        }

        /// <summary>
        /// Constructing an instance replaces the shared static Notifications.
        /// </summary>
        public NotificationUtilities()
        {
            
            notifications = new Notifications();
        }
    }
}
