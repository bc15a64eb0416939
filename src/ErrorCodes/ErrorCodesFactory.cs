/*
 * Converts a raw error number into a member of one of three error enums, giving null for a number
 * that no member defines.
 */
namespace Utils.ErrorCodes
{
   public static class ErrorCodesFactory
    {
        private static object GetErrorCodeOfType<T>(uint errorCode)
        {
            // IsDefined checks the exact value, so a number between defined members yields null.
            // For example, 25 for IsiStatusErrorCode yields null.
            if (!System.Enum.IsDefined(typeof(T), errorCode))
            {
                return null;
            }
            return System.Enum.ToObject(typeof(T), errorCode);
        }

        public static OptaneErrorCode? GetOptaneErrorCode(uint errorCode)
        {
            // The boxed member unboxes through "as" to the nullable type, and a null from the
            // helper stays null.
            return GetErrorCodeOfType<OptaneErrorCode>(errorCode) as OptaneErrorCode?;
            
        }

        public static UIErrorCode? GetUIErrorCode(uint errorCode)
        {
            return GetErrorCodeOfType<UIErrorCode>(errorCode) as UIErrorCode?;
        }

        public static IsiStatusErrorCode? GetIsiErrorCode(uint errorCode)
        {
            return GetErrorCodeOfType<IsiStatusErrorCode>(errorCode) as IsiStatusErrorCode?;
        }
    }
}
