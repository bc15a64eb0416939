/*
 * Defines a uint-backed set of named status codes, where zero means success and every other member
 * names a distinct failure. Nothing here converts, maps or checks them; callers compare or cast
 * raw uint results against these members. Because the underlying type is uint, a raw 32-bit status
 * casts directly with no sign issues, and any value without a member, such as 0x51, still casts
 * without error and prints as its number.
 */
namespace Utils.ErrorCodes
{
    /// <summary>
    /// Explicit values pin each member to its number, so reordering or inserting members does not
    /// change what any raw code maps to. A new member needs its own unused value, because the C#
    /// compiler accepts two members with the same value and Enum.ToString would then return either
    /// name.
    /// </summary>
    public enum SsiStatusErrorCode : uint
    {
        /// <summary>
        /// Only this member is zero, which is also default(SsiStatusErrorCode), so an uninitialized
        /// field or a zeroed struct reads as success.
        /// </summary>
        SSI_StatusOk = 0x00000000,
        /// <summary>
        /// The general codes run contiguously from 0x01 to 0x18; the later groups start at 0x1a and
        /// continue without repeats up to 0x50.
        /// </summary>
        SSI_StatusInsufficientResources = 0x00000001,
        SSI_StatusInvalidParameter = 0x00000002,
        SSI_StatusInvalidHandle = 0x00000003,
        SSI_StatusInvalidStripSize = 0x00000004,
        SSI_StatusInvalidString = 0x00000005,
        SSI_StatusInvalidSize = 0x00000006,
        SSI_StatusInvalidRaidLevel = 0x00000007,
        SSI_StatusInvalidSession = 0x00000008,
        SSI_StatusTimeout = 0x00000009,
        SSI_StatusNotImplemented = 0x0000000a,
        SSI_StatusDuplicate = 0x0000000b,
        SSI_StatusNotInitialized = 0x0000000c,
        SSI_StatusBufferTooSmall = 0x0000000d,
        SSI_StatusNotSupported = 0x0000000e,
        SSI_StatusFailed = 0x0000000f,
        SSI_StatusInternalError = 0x00000010,
        SSI_StatusInvalidScope = 0x00000011,
        SSI_StatusInvalidState = 0x00000012,
        SSI_StatusRetriesExceeded = 0x00000013,
        SSI_StatusWrongPassword = 0x00000014,
        SSI_StatusDataExceedsLimits = 0x00000015,
        SSI_StatusInsufficientPrivileges = 0x00000016,
        SSI_StatusDriverBusy = 0x00000017,
        SSI_StatusInvalidRequest = 0x00000018,

        /// <summary>
        /// From here the names carry a feature prefix and an operation group such as Concatenate,
        /// Separate or Shrink, followed by the failing step. The numbers interleave groups rather
        /// than reserving a range for each group; for example 0x33 and 0x39 sit among the
        /// Concatenate codes.
        /// </summary>
        SSI_Status_Optane_Unknown_Error = 0x0000001a,
        SSI_Status_Optane_Concatenate_Driver_DisksAreNotValid = 0x0000001b,
        SSI_Status_Optane_Concatenate_Driver_VolumeNotExist = 0x0000001c,
        SSI_Status_Optane_Concatenate_Driver_PlatformNotSupported = 0x0000001d,
        SSI_Status_Optane_Concatenate_Driver_ConcatenationVolumeAlreadyExist = 0x0000001e,
        SSI_Status_Optane_Concatenate_Driver_OsOnWrongDisk = 0x0000001f,
        SSI_Status_Optane_Concatenate_Driver_FileCacheSizeTooBig = 0x00000020,
        SSI_Status_Optane_Concatenate_Driver_FileCacheSizeTooSmall = 0x00000021,
        SSI_Status_Optane_Concatenate_Driver_NoSpaceForMetadata = 0x00000022,
        SSI_Status_Optane_Concatenate_Driver_InternalError = 0x00000023,
        SSI_Status_Optane_Concatenate_Driver_ConfigurationNotSupported = 0x00000024,
        SSI_Status_Optane_Concatenate_Driver_StartBoundaryTooSmall = 0x00000025,

        SSI_Status_Optane_Concatenate_ISDI2_AlreadyEnabled = 0x00000026,
        SSI_Status_Optane_Concatenate_ISDI2_FastMediaNotClean = 0x00000027,

        SSI_Status_ISDI2_BlockCacheVolumeAlreadyPresent = 0x00000028,
        SSI_Status_ISDI2_FastMediaInvalidForCache = 0x00000029,
        SSI_Status_ISDI2_FastMediaTooSmallForCache = 0x0000002a,
        SSI_Status_ISDI2_UnallocatedSpaceInvalid = 0x0000002b,
        SSI_Status_ISDI2_BlockCacheSizeInvalid = 0x0000002c,
        SSI_Status_ISDI2_BlockCacheCreationFailed = 0x0000002d,
        SSI_Status_ISDI2_Set_BlockCache_AccelerateModeFailed = 0x0000002e,
        SSI_Status_Optane_Concatenate_ISDI2_AccelerateWithBlockCacheFailed = 0x0000002f,
        SSI_Status_Optane_Concatenate_ISDI2_SpecifiedFileCacheTooBig = 0x00000030,
        SSI_Status_Optane_Concatenate_ISDI2_NoDiskPairFound = 0x00000031,
        SSI_Status_Optane_Concatenate_ISDI2_ManyDiskPairsFound = 0x00000032,
        SSI_Status_Optane_Driver_FeatureNotSupported = 0x00000033,

        SSI_Status_Optane_Concatenate_Driver_DiskPairDiskIdAreEqual = 0x00000034,
        SSI_Status_Optane_Concatenate_Driver_DiskPairFastDiskNotSupported = 0x00000035,
        SSI_Status_Optane_Concatenate_Driver_DiskPairSlowDiskNotSupported = 0x00000036,
        SSI_Status_Optane_Concatenate_Driver_DiskPairFastDiskIsTooBig = 0x00000037,
        SSI_Status_Optane_Concatenate_Driver_DiskPairInternalError = 0x00000038,
        SSI_Status_Optane_ISDI2_ServiceCommandNotCreated = 0x00000039,
        SSI_Status_Optane_ISDI2_MigrationServiceNotFound = 0x0000003a,
        SSI_Status_Optane_ISDI2_MinifilterServiceNotFound = 0x0000003b,

        SSI_Status_Optane_Separate_Driver_ConcatenatedVolumeNotExist = 0x0000003c,
        SSI_Status_Optane_Separate_Driver_MigrationAlreadyRunning = 0x0000003d,
        SSI_Status_Optane_Separate_ISDI2_OptaneVolumeNotFound = 0x0000003e,
        /// <summary>
        /// This member and the next share a suffix but have distinct values, 0x3f and 0x40, so code
        /// that matches on name text instead of value would treat them alike.
        /// </summary>
        SSI_Status_ISDI2_DeAccelerateFromBlockCacheFailed = 0x0000003f,
        SSI_Status_Optane_Separate_ISDI2_DeAccelerateFromBlockCacheFailed = 0x00000040,
        SSI_Status_Optane_Separate_ISDI2_DestroyingBlockCacheFailed = 0x00000041,

        SSI_Status_Optane_Concatenate_Driver_DiskInternalError = 0x00000042,
        SSI_Status_Optane_Concatenate_Driver_DiskVolumeNotExist = 0x00000043,
        SSI_Status_Optane_Concatenate_Driver_DiskIsNotDisk = 0x00000044,
        SSI_Status_Optane_Concatenate_Driver_DiskIncorrectBlockSize = 0x00000045,
        SSI_Status_Optane_Concatenate_Driver_DiskTooSmall = 0x00000046,

        SSI_Status_Optane_Concatenate_Driver_DiskIncorrectDiskType = 0x00000047,
        SSI_Status_Optane_Concatenate_Driver_DiskIncorrectPartitionType = 0x00000048,
        SSI_Status_Optane_Driver_MetadataOperation_DiskNotExists = 0x00000049,
        SSI_Status_Optane_Driver_MetadataOperation_Failed = 0x0000004a,

        SSI_Status_ISDI2_Shrink_FailedGeneric = 0x0000004b,
        SSI_Status_ISDI2_Shrink_LastPartitionNotData = 0x0000004c,
        SSI_Status_ISDI2_Shrink_LastPartitionTooSmall = 0x0000004d,
        SSI_Status_ISDI2_Shrink_NotEnoughSpace = 0x0000004e,
        SSI_Status_Optane_ISDI2_SettingBlockCacheToSafe_Failed = 0x0000004f,
        /// <summary>
        /// This is the highest value, 0x50, so a check such as value &lt;= 0x50 covers every named
        /// member. Because 0x19 has no member, not every number below it is named.
        /// </summary>
        SSI_Status_ISDI2_NoControllerFound = 0x00000050,
    }
}
