/*
 * A storage error carrying one of three code kinds, a category and optional extra text, with
 * header and message text looked up in Resources before falling back. Each constructor gives the
 * base a type, the code, a default text of the form "Error code: 0x…" built from MakeCustomError,
 * and a fallback text that is ERROR_GENERIC unless one is supplied. The header is looked up by a
 * key made from HResult and the message by Id, and each falls back when its resource is missing or
 * empty.
 */
using Localization.Languages;
using StorageCommon;
using System.Collections.Generic;
using Utils.ErrorCodes;
using Utils.Errors;

namespace Utils.Errors
{
    public class OptaneError: LocalizableStorageError
    {
        /// <summary>
        /// Used by ErrorHeader when no code-specific header resource exists. RebootPending shares
        /// the init header, and None shares the unknown one.
        /// </summary>
        private static readonly Dictionary<ErrorCategory, string> _errorHeadersDictionary = new Dictionary<ErrorCategory, string>()
        {
            {ErrorCategory.Init, Resources.INIT_ERROR_HEADER},
            {ErrorCategory.Enable, Resources.ENABLE_ERROR_HEADER},
            {ErrorCategory.Disable, Resources.DISABLE_ERROR_HEADER},
            {ErrorCategory.RebootPending, Resources.INIT_ERROR_HEADER},
            {ErrorCategory.Unknown, Resources.UNKNOWN_ERROR_HEADER},
            {ErrorCategory.None, Resources.UNKNOWN_ERROR_HEADER},
        };
        
        /// <summary>
        /// Keeps the raw type and code of a packed code whose type is not recognised, with
        /// ERROR_GENERIC as the fallback text.
        /// </summary>
        public OptaneError(int errorType, uint errorCode, ErrorCategory errorCategory): base(errorType, errorCode, 
            CreateDefaultErrorMessage(ErrorTypes.OptaneErrorType, errorCode), 
            Resources.ERROR_GENERIC)
        {
            ErrorCategory = errorCategory;
        }

        /// <summary>
        /// Chains to the overload below with ERROR_GENERIC as the fallback.
        /// </summary>
        public OptaneError(UIErrorCode uiErrorCode, ErrorCategory errorCategory, string extraMessage = null)
            : this(uiErrorCode, Resources.ERROR_GENERIC, errorCategory, extraMessage)
        {
        }

        /// <summary>
        /// Only UI errors store ExtraMessage; the other constructors leave it null.
        /// </summary>
        public OptaneError(UIErrorCode uiErrorCode, string fallbackErrorMessage, 
            ErrorCategory errorCategory, string extraMessage = null)
                : base(ErrorTypes.UIErrorType, (uint)uiErrorCode, 
                      CreateDefaultErrorMessage(ErrorTypes.UIErrorType, (uint)uiErrorCode), 
                      fallbackErrorMessage)
        {
            ErrorCategory = errorCategory;
            ExtraMessage = extraMessage;
        }

        public OptaneError(OptaneErrorCode optaneErrorCode, ErrorCategory errorCategory)
            : this(optaneErrorCode, Resources.ERROR_GENERIC, errorCategory)
        {
        }

        public OptaneError(OptaneErrorCode optaneErrorCode, string fallbackErrorMessage, ErrorCategory errorCategory)
                : base(ErrorTypes.OptaneErrorType, (uint)optaneErrorCode,
                      CreateDefaultErrorMessage(ErrorTypes.OptaneErrorType, (uint)optaneErrorCode),
                      fallbackErrorMessage)
        {
            ErrorCategory = errorCategory;
        }

        public OptaneError(IsiStatusErrorCode ssiErrorCode, ErrorCategory errorCategory = ErrorCategory.Unknown)
            : this(ssiErrorCode, Resources.ERROR_GENERIC, errorCategory)
        {
        }

        public OptaneError(IsiStatusErrorCode ssiErrorCode, string fallbackErrorMessage, ErrorCategory errorCategory = ErrorCategory.Unknown)
                : base(ErrorTypes.IsiStatusErrorType, (uint)ssiErrorCode, 
                      CreateDefaultErrorMessage(ErrorTypes.IsiStatusErrorType, (uint)ssiErrorCode), 
                      fallbackErrorMessage)
        {
            ErrorCategory = errorCategory;
        }

        /// <summary>
        /// Packs type and code back together and prints eight uppercase hex digits. For example, a
        /// packed value of 26 gives "Error code: 0x0000001A".
        /// </summary>
        private static string CreateDefaultErrorMessage(int errorType, uint errorCode)
        {
            uint customError = MakeCustomError(errorType, errorCode);
            return $"Error code: 0x{customError:X8}";
        }

        public ErrorCategory ErrorCategory { get; }
        /// <summary>
        /// A resource key built from HResult in eight hex digits; for example, an HResult of 26
        /// gives ERROR_HEADER_0x0000001A.
        /// </summary>
        public string HeaderId => $"ERROR_HEADER_0x{HResult:X8}";

        public string ErrorHeader
        {
            get
            {
                var resourceManager = Resources.ResourceManager;
                var header = resourceManager.GetObject(HeaderId) as string;

                // A missing or empty resource falls back to the per-category header table.
                if (string.IsNullOrEmpty(header))
                {
                    return _errorHeadersDictionary[ErrorCategory];
                }

                return header;
            }
        }

        public override string LocalizedErrorMessage
        {
            get
            {
                var resourceManager = Resources.ResourceManager;
                // Id comes from the base error. A missing or empty localized string defers to the
                // base class's message.
                var localized = resourceManager.GetObject(Id) as string;

                if (string.IsNullOrEmpty(localized))
                {
                    return base.LocalizedErrorMessage;
                }
                else
                {
                    return localized;
                }
            }
        }

        public string ExtraMessage { get; }

        /// <summary>
        /// True only for extra text that is neither null nor empty.
        /// </summary>
        public bool ContainsExtraMessage => !string.IsNullOrEmpty(ExtraMessage);

        
    }
}
