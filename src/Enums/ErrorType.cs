namespace Utils.Enums
{
    /// <summary>
    /// Different error types
    /// </summary>
    public enum ErrorType
    {
        /// <summary>
        /// As value zero, this is an unset field's default and maps to empty text.
        /// </summary>
        None,
        Disable,
        Enable,
        Init,
        RebootPending
    }
}
