// Stand-in for the NAL driver library: whether the driver can be opened is state a caller sets;
// InitializeOs and ExitOs open and release it.
namespace NALWIN
{
    public static class StatusCodes
    {
        public const uint SUCCESS = 0;
        public const uint DRIVER_NOT_LOADED = 0xC86A2001;

        public static string GetStatusCodeDescription(uint status)
        {
            switch (status)
            {
                case SUCCESS:
                    return "Success";
                case DRIVER_NOT_LOADED:
                    return "The driver is not loaded";
                default:
                    return string.Format("Unknown status 0x{0:X8}", status);
            }
        }
    }

    public static class Initialization
    {
        private static readonly object _lock = new object();

        /// <summary>Whether the driver is there to be opened.</summary>
        public static bool DriverLoaded { get; set; } = true;

        /// <summary>How many opens are not yet released.</summary>
        private static int _openCount;

        public static uint InitializeOs()
        {
            lock (_lock)
            {
                if (!DriverLoaded)
                {
                    return StatusCodes.DRIVER_NOT_LOADED;
                }
                _openCount++;
                return StatusCodes.SUCCESS;
            }
        }

        public static uint ExitOs()
        {
            lock (_lock)
            {
                if (_openCount > 0)
                {
                    _openCount--;
                }
                return StatusCodes.SUCCESS;
            }
        }
    }
}
