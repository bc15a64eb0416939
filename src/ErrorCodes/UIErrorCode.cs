/*
 * Unsigned 32-bit error codes, numbered in hex with Unknown as zero. Names fall into runs: general
 * failures first, then Mock-prefixed codes, then Mw-prefixed codes, then single checks added one
 * or two at a time up to 0x36.
 */
namespace Utils.ErrorCodes
{
    public enum UIErrorCode : uint
    {
        /// <summary>
        /// Zero is also the default of an uninitialised UIErrorCode field, so an unset code reads
        /// as Unknown.
        /// </summary>
        Unknown = 0x00000,

        // errors
        UnknownInitError = 0x00001,
        NullAssemblyLocation = 0x00002,
        AssemblyLocationDirNotExist = 0x00003,
        MockClientDllFileNotFound = 0x00004,
        MwClientDllFileNotFound = 0x00005,
        NullDataProvider = 0x00006,
        NullOptaneController = 0x00007,
        RebootPending = 0x00008,
        NoAdminPrivilege = 0x00009,
        FastDiskIdInvalidHandle = 0x0000A,
        SlowDiskIdInvalidHandle = 0x0000B,
        MigrationHanged = 0x0000C,
        WrongOptaneStatusDuringEnabling = 0x0000D,
        UnknownEnableError = 0x0000E,
        WrongOptaneStatusDuringDisabling = 0x0000F,
        ControllerIdInvalidHandle = 0x00010,
        UnknownDisableError = 0x00011,
        VolumeIdInvalidHandle = 0x00012,
        DiskIdInvalidHandle = 0x00013,
        UnhandledDispatcherException = 0x00014,
        UnexpectedNgsaOperationStatusDomain = 0x00015,
        UnexpectedCheckerStatus = 0x00016,
        FastDiskIdIsNull = 0x00017,
        SystemDiskNotFound = 0x00018,
        UnexpectedOptaneStatusEnum = 0x00019,
        UnexpectedErrorType = 0x0001A,
        InvalidViewModelRedirection = 0x0001B,
        RegistryKeyOpeningFailed = 0x0001C,
        OptaneUIProcessStartingFailed = 0x0001D,
        InvalidTypeDataProvider = 0x0001E,
        InitializingPsiDataModelError = 0x0001F,

        /// <summary>
        /// Mock-prefixed codes occupy 0x20 through 0x26 without gaps.
        /// </summary>
        MockNoOptaneFound = 0x00020,
        MockIncorrectOptaneStatus = 0x00021,
        MockOptaneIsNotEnabled = 0x00022,
        MockIncorrectOptaneStatusType = 0x00023,
        MockIncorrectDiskPair = 0x00024,
        MockIncorrectControllerId = 0x00025,
        MockReadStatusFileNameIsNull = 0x00026,

        /// <summary>
        /// 0x27 and 0x28 are the only Mw-prefixed codes, and their names separate the case of no
        /// errors from the case of many errors.
        /// </summary>
        MwExceptionNoErrors = 0x00027,
        MwExceptionManyErrors = 0x00028,

        AppAlreadyRunningForDifferentUser = 0x00029,

        SataControllerInAhciModeWithoutDriver = 0x0002A,
        SataControllerInAhciModeWithDriver = 0x0002B,

        AppAlreadyRunning = 0x0002C,

        UnsupportedBiosOrBiosMode = 0x0002D,

        UnsupportedDriver = 0x0002E,

        /// <summary>
        /// No member has the value 0x2F, so casting 0x2F yields an unnamed value. Numbering resumes
        /// here at 0x30.
        /// </summary>
        SingleInstanceCheckFailed = 0x00030,

        DriverVersionNotAvailable = 0x00031,
        UnsupportedWindowsVersion = 0x00032,
        RstUnsupportedPlatformOrDisk = 0x00033,
        DetectedDiskIsNotRegularDisk = 0x00034,
        IoForceStopStorageDevicesIdle = 0x00035,
        RstUndeterminedStorageDevices = 0x00036,

    }
}
