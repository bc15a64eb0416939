/*
 * Possible user answers to a dialog; NoResponse is 0, the default value.
 */
namespace Utils
{
    public enum DialogResponse
    {
        NoResponse = 0,
        Yes = 1,
        No = 2,
        OK = 3,
        Abort = 4
    }
}
