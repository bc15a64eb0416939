/*
 * Turns raw error numbers or typed error codes into OptaneError objects with a fallback message
 * chosen per code, and posts built errors to the tray icon client through one shared
 * MessageSender. A packed code is split by AbstractStorageError into a type and a code; the type
 * picks the enum the code is looked up in. An undefined code falls back to that enum's unknown
 * member. The typed overloads then send the error, except that RebootPending sends a reboot
 * request instead and UnsupportedBiosOrBiosMode returns without sending anything.
 */
using Localization.Languages;
using StorageCommon;
using Utils.ErrorCodes;
using Utils.Messaging;

namespace Utils.Errors
{
    public static class ErrorFactory
    {
        /// <summary>
        /// A single sender, created with the class and shared by every call.
        /// </summary>
        private static readonly MessageSender _messageSender = new MessageSender();

        /// <summary>
        /// Returns the matching enum member boxed as object, or null when the type is unknown or
        /// the code has no member. Unlike Create, it builds and sends nothing.
        /// </summary>
        public static object GetErrorEnumValue(uint hResult)
        {
            int errorType = AbstractStorageError.GetErrorType(hResult);
            uint errorCode = AbstractStorageError.GetErrorCode(hResult);

            switch (errorType)
            {
                case ErrorTypes.OptaneErrorType:
                    return ErrorCodesFactory.GetOptaneErrorCode(errorCode);
                case ErrorTypes.UIErrorType:
                    return ErrorCodesFactory.GetUIErrorCode(errorCode);
                case ErrorTypes.IsiStatusErrorType:
                    return ErrorCodesFactory.GetIsiErrorCode(errorCode);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Splits the packed code into its type and its code, then dispatches to the typed
        /// overload, which builds the error and sends it. An unknown type is sent here.
        /// </summary>
        public static OptaneError Create(
            uint fullErrorCode,
            ErrorCategory errorCategory = ErrorCategory.Unknown)
        {
            int errorType = AbstractStorageError.GetErrorType(fullErrorCode);
            uint errorCode = AbstractStorageError.GetErrorCode(fullErrorCode);
            OptaneError optaneError = null;
            switch (errorType)
            {
                case ErrorTypes.OptaneErrorType:
                    {
                        OptaneErrorCode? optaneErrorCode = ErrorCodesFactory.GetOptaneErrorCode(errorCode);
                        // An undefined code falls back to OptaneEC_Unknown_Error, built with the
                        // Unknown category rather than the category passed in.
                        optaneError = optaneErrorCode.HasValue ? Create(optaneErrorCode.Value, errorCategory) : Create(OptaneErrorCode.OptaneEC_Unknown_Error);
                        break;
                    }
                case ErrorTypes.UIErrorType:
                    {
                        UIErrorCode? uiErrorCode = ErrorCodesFactory.GetUIErrorCode(errorCode);
                        // Same fallback pattern with UIErrorCode.Unknown, and the caller's
                        // category is again dropped on this path.
                        optaneError = uiErrorCode.HasValue ? Create(uiErrorCode.Value, errorCategory) : Create(UIErrorCode.Unknown);
                        break;
                    }
                case ErrorTypes.IsiStatusErrorType:
                    {
                        IsiStatusErrorCode? isiStatusErrorCode = ErrorCodesFactory.GetIsiErrorCode(errorCode);
                        // ISI_Status_Optane_Unknown_Error (26) is the fallback here; for example,
                        // a code of 25 lands on it.
                        optaneError = isiStatusErrorCode.HasValue ? Create(isiStatusErrorCode.Value, errorCategory) : Create(IsiStatusErrorCode.ISI_Status_Optane_Unknown_Error);
                        break;
                    }
                default:
                    {
                        const ErrorCategory defaultErrorCategory = ErrorCategory.Unknown;
                        // No enum covers this type, so the raw type and code are kept. The error
                        // is sent here because no typed overload runs to send it.
                        optaneError = new OptaneError(errorType, errorCode, defaultErrorCategory);
                        SendError(optaneError);
                        break;
                    }
            }

            return optaneError;
        }

        /// <summary>
        /// Builds the error for a known Optane code with a per-code fallback message, sends it and
        /// returns it.
        /// </summary>
        public static OptaneError Create(
            OptaneErrorCode optaneErrorCode,
            ErrorCategory errorCategory = ErrorCategory.Unknown)
        {
            OptaneError optaneError = null;

            switch (optaneErrorCode)
            {
                // A lack of metadata space reuses the short shrink-space text.
                case OptaneErrorCode.OptaneEC_Concatenate_Driver_NoSpaceForMetadata:
                    optaneError = new OptaneError(optaneErrorCode, Resources.ERROR_NOT_ENOUGH_SPACE_FOR_SHINK_SHORT, errorCategory);
                    break;

                // This case and the one below share the ERROR_PACKAGE fallback.
                case OptaneErrorCode.OptaneEC_Concatenate_Driver_PlatformNotSupported:
                    optaneError = new OptaneError(optaneErrorCode, Resources.ERROR_PACKAGE, errorCategory);
                    break;

                case OptaneErrorCode.OptaneEC_Concatenate_ISDI2_FastMediaNotClean:
                    optaneError = new OptaneError(optaneErrorCode, Resources.ERROR_PACKAGE, errorCategory);
                    break;

                default:
                    optaneError = new OptaneError(optaneErrorCode, errorCategory);
                    break;
            }

            // Reached on every path of this overload, so each error built here is sent.
            SendError(optaneError);

            return optaneError;
        }

        /// <summary>
        /// extraMessage is passed on only for UnsupportedDriver; every other case builds the error
        /// without it.
        /// </summary>
        public static OptaneError Create(UIErrorCode uiErrorCode, ErrorCategory errorCategory = ErrorCategory.Unknown, string extraMessage = null)
        {
            OptaneError optaneError = null;

            switch(uiErrorCode)
            {
                // These six platform and disk cases share the ERROR_PACKAGE fallback text.
                case UIErrorCode.DriverVersionNotAvailable:
                case UIErrorCode.UnsupportedWindowsVersion:
                case UIErrorCode.RstUnsupportedPlatformOrDisk:
                case UIErrorCode.DetectedDiskIsNotRegularDisk:
                case UIErrorCode.IoForceStopStorageDevicesIdle:
                case UIErrorCode.RstUndeterminedStorageDevices:
                    optaneError = new OptaneError(uiErrorCode, Resources.ERROR_PACKAGE, errorCategory);
                    break;

                // Both AHCI-mode variants, with or without a driver, share one fallback.
                case UIErrorCode.SataControllerInAhciModeWithoutDriver:
                case UIErrorCode.SataControllerInAhciModeWithDriver:
                    optaneError = new OptaneError(uiErrorCode, Resources.ERROR_CONTROLLER_IN_SATA_MODE, errorCategory);
                    break;

                case UIErrorCode.UnsupportedDriver:
                    {
                        // The download website resource is formatted into the unsupported-driver
                        // text.
                        string driverErrorMessage = string.Format(Resources.ERROR_DRIVER_NOT_SUPPORTED, Resources.DRIVER_DOWNLOAD_WEBSITE);
                        optaneError = new OptaneError(uiErrorCode, driverErrorMessage, errorCategory, extraMessage);
                        break;
                    }

                case UIErrorCode.UnsupportedBiosOrBiosMode:
                    // Returns at once with the Enable category forced and part two of the message
                    // as extra text. This error is never sent, and the caller's category is
                    // ignored.
                    return new OptaneError(uiErrorCode, Resources.ERROR_UNSUPPORTED_BIOS_OR_BIOS_MODE_PART1, ErrorCategory.Enable, Resources.ERROR_UNSUPPORTED_BIOS_OR_BIOS_MODE_PART2);
                
                default:
                    optaneError = new OptaneError(uiErrorCode, errorCategory);
                    break;
            }

            // A RebootPending error is still built and returned, but a reboot request goes out in
            // place of the error message.
            if (UIErrorCode.RebootPending != uiErrorCode)
            {
                SendError(optaneError);
            }
            else
            {
                SendRebootRequest();
            }

            return optaneError;
        }

        /// <summary>
        /// Private, so it is reached only from the packed-code Create after it decodes the ISI
        /// type.
        /// </summary>
        private static OptaneError Create(IsiStatusErrorCode isiErrorCode, ErrorCategory errorCategory = ErrorCategory.Unknown)
        {
            OptaneError optaneError = null;

            switch (isiErrorCode)
            {
                // These three shrink failures map to the long not-enough-space text.
                case IsiStatusErrorCode.ISI_Status_ISDI2_Shrink_FailedGeneric:
                case IsiStatusErrorCode.ISI_Status_ISDI2_Shrink_LastPartitionTooSmall:
                case IsiStatusErrorCode.ISI_Status_ISDI2_Shrink_NotEnoughSpace:
                    optaneError = new OptaneError(isiErrorCode, Resources.ERROR_NOT_ENOUGH_SPACE_FOR_SHINK_LONG, errorCategory);
                    break;

                // A last partition that is not a data partition gets the short text instead.
                case IsiStatusErrorCode.ISI_Status_ISDI2_Shrink_LastPartitionNotData:
                    optaneError = new OptaneError(isiErrorCode, Resources.ERROR_NOT_ENOUGH_SPACE_FOR_SHINK_SHORT, errorCategory);
                    break;

                default:
                    optaneError = new OptaneError(isiErrorCode, errorCategory);
                    break;
            }

            SendError(optaneError);

            return optaneError;
        }

        private static void SendRebootRequest()
        {
            // The reboot message carries no error details.
            var rebootMessage = new RebootMessage();
            _messageSender.Send(rebootMessage);
        }

        private static void SendError(OptaneError error)
        {
            // Every error message is addressed to the tray icon client.
            var errorMessage = new ErrorMessage(error, MessengerClientEnum.TrayIcon);
            _messageSender.Send(errorMessage);
        }
    }
}
