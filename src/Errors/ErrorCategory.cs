/*
 * Six int-backed categories numbered 0 to 5, with None as the zero default.
 */
namespace Utils.Errors
{
    public enum ErrorCategory
    {
        None = 0,
        Init = 1,
        Enable = 2,
        Disable = 3,
        RebootPending = 4,
        Unknown = 5,
    }
}
