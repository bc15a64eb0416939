namespace Utils
{
    /// <summary>
    /// One instance per type T, created by the first caller's constructor delegate; later delegates
    /// are ignored.
    /// </summary>
    public static class Singleton<T> where T : class
    {
        /// Constructor definition for the implementation
        /// of the Singleton.GetInstance function call.
        public delegate T Constructor();
        private static T _singleton;
        private static object _lock;
        
        static Singleton() { _lock = new object(); }

        /// Retrieves the singleton instance
        /// @param ctor if the singleton hasn't been intialized, it will use it to
        /// initialize it, otherwise it won't be used.
        public static T GetInstance(Constructor ctor)
        {
            // Unlocked check first so reads after initialisation skip the lock.
            if (_singleton == null)
            {
                lock (_lock)
                {
                    // second lookup inside the lock in case another
                    // thread initialized it while we were waiting
                    // for the lock
                    if (_singleton == null)
                    {
                        // If ctor returns null, the next caller runs its own delegate again.
                        _singleton = ctor();
                    }
                }
            }

            return _singleton;
        }
    }
}
