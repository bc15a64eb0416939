using System;

namespace Utils
{
    /// <summary>
    /// Provides unit conversion
    /// </summary>
    public static class UnitConversion
    {
        /// <summary>
        /// Convert Second To Milli
        /// </summary>
        public static double ConvertSecToMilliSec(double seconds)
        {
            return seconds * 1000;
        }
        /// <summary>
        /// ConvertMilliToSec
        /// </summary>
        /// <param name="milliSeconds"></param>
        /// <returns></returns>
        public static double ConvertMilliSecToSec(double milliSeconds)
        {
            const double MSEC_TO_SECOND = 1000;
           // Zero and negative inputs come back unchanged, not divided: -500 returns -500, while
           // 1500 returns 1.5.
           if (milliSeconds > 0)
            {
                return milliSeconds/MSEC_TO_SECOND;
            }
           return milliSeconds;
        }
        /// <summary>
        /// DoubleParse
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static double DoubleParse(string str)
        {
            double parsedValue;
            // A parse failure gives 0, the same as a real "0"; use DoubleTryParse to tell the two
            // apart.
            return DoubleTryParse(str, out parsedValue) ? parsedValue : 0;
        }
        /// <summary>
        /// DoubleTryParse
        /// </summary>
        /// <param name="str"></param>
        /// <param name="parsedValue"></param>
        /// <returns></returns>
        public static bool DoubleTryParse(string str, out double parsedValue)
        {
            // Parsing uses the current culture, so "1,5" can give 1.5 or 15 depending on machine
            // settings.
            if (string.IsNullOrEmpty(str) || !double.TryParse(str, out parsedValue))
            {
                parsedValue = 0;
                return false;
            }
            return true;
        }
        /// <summary>
        /// IntParse
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int IntParse(string str)
        {
            int parsedValue;
            // Out-of-range values such as "3000000000" fail to parse and also give 0.
            return IntTryParse(str, out parsedValue) ? parsedValue : 0;
        }
        /// <summary>
        /// IntTryParse
        /// </summary>
        /// <param name="str"></param>
        /// <param name="parsedValue"></param>
        /// <returns></returns>
        public static bool IntTryParse(string str, out int parsedValue)
        {
            if (string.IsNullOrEmpty(str) || !int.TryParse(str, out parsedValue))
            {
                parsedValue = 0;
                return false;
            }
            return true;
        }
    }
}
