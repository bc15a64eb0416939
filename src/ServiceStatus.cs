namespace Utils
{
    /// <summary>
    /// Enum of all available service statuses
    /// </summary>
    public enum ServiceStatus
    {
        /// <summary>
        /// Running is value 0 and therefore the default, not Unknown; an uninitialised field reads
        /// as Running.
        /// </summary>
        Running,
        Stopped,
        Paused,
        StartPending,
        StopPending,
        PausePending,
        ContinuePending,
        Unknown
    }
}
