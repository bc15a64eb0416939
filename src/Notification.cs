namespace Utils
{
    /// <summary>
    /// Notification Commands.
    /// </summary>
    public enum Notification
    {
        /// <summary>
        /// Pausing Request.
        /// </summary>
        PauseRequest,
        /// <summary>
        /// Order sets the values: Pause 0, Resume 1, Abort 2. A reorder changes any stored or sent
        /// numbers.
        /// </summary>
        ResumeRequest,
        /// <summary>
        /// Killing Request.
        /// </summary>
        AbortRequest
    }
}
