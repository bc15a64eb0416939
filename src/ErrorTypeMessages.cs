using Localization.Languages;
using System;
using Utils.Enums;

namespace Utils
{
    /// <summary>
    /// Error messages used to inform the user
    /// </summary>
    public static class ErrorTypeMessages
    {
        /// <summary>
        /// GEt the adequate messages for the corresponding error type.
        /// </summary>
        /// <param name="errorType">The error type.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentOutOfRangeException">errorType - null</exception>
        public static string GetMessageOfError(ErrorType errorType)
        {
            // Any value outside the five named members, such as an integer cast to ErrorType,
            // throws instead of yielding text.
            switch (errorType)
            {
                // Enable and Disable failures share one generic message, formatted with the memory
                // page name.
                case ErrorType.Disable:
                case ErrorType.Enable:
                    return string.Format(Resources.ERROR_GENERIC, Resources.INTEL_OPTANE_MEMORY_PAGE);
                case ErrorType.Init:
                    return Resources.ERROR_PACKAGE;
                case ErrorType.RebootPending:
                    return Resources.REBOOT_PENDING;
                default:
                    throw new ArgumentOutOfRangeException(nameof(errorType), errorType, null);
                // Listing this after default changes nothing; None still matches and yields an
                // empty message.
                case ErrorType.None:
                    return string.Empty;
            }
        }
    }
}
