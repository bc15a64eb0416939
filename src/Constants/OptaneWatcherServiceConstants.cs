/*
 * Holds one service name constant for shared use.
 */
namespace Utils.Constants
{
    public class OptaneWatcherServiceConstants
    {
        public const string ServiceName = "OptaneWatcherService";
    }
}
