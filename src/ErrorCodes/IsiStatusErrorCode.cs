/*
 * Status codes typed as uint, matching the raw number that the error factory takes out of a packed
 * code and checks with Enum.IsDefined. Values count up from zero to ISI_StatusInvalidRequest at
 * 24, skip 25, and restart at 26, so each later member's number depends on its position.
 */
namespace Utils.ErrorCodes
{
    public enum IsiStatusErrorCode : uint
    {
        /// <summary>
        /// Zero means success, and each member after it takes the next number in order.
        /// </summary>
        ISI_StatusOk = 0,
        ISI_StatusInsufficientResources,
        ISI_StatusInvalidParameter,
        ISI_StatusInvalidHandle,
        ISI_StatusInvalidStripSize,
        ISI_StatusInvalidString,
        ISI_StatusInvalidSize,
        ISI_StatusInvalidRaidLevel,
        ISI_StatusInvalidSession,
        ISI_StatusTimeout,
        ISI_StatusNotImplemented,
        ISI_StatusDuplicate,
        ISI_StatusNotInitialized,
        ISI_StatusBufferTooSmall,
        ISI_StatusNotSupported,
        ISI_StatusFailed,
        ISI_StatusInternalError,
        ISI_StatusInvalidScope,
        ISI_StatusInvalidState,
        ISI_StatusRetriesExceeded,
        ISI_StatusWrongPassword,
        ISI_StatusDataExceedsLimits,
        ISI_StatusInsufficientPrivileges,
        ISI_StatusDriverBusy,
        /// <summary>
        /// This is the last generic status, at value 24. No member has 25, so converting 25 gives
        /// null.
        /// </summary>
        ISI_StatusInvalidRequest,
        /// <summary>
        /// The explicit 26 pins the start of the second block, and each member below is one more
        /// than the line above it; for example, ISI_Status_ISDI2_BlockCacheVolumeAlreadyPresent is
        /// 40. The error factory also uses this member as the fallback for an ISI number with no
        /// member.
        /// </summary>
        ISI_Status_Optane_Unknown_Error = 26,
        ISI_Status_Optane_Concatenate_Driver_DisksAreNotValid,
        ISI_Status_Optane_Concatenate_Driver_VolumeNotExist,
        ISI_Status_Optane_Concatenate_Driver_PlatformNotSupported,
        ISI_Status_Optane_Concatenate_Driver_ConcatenationVolumeAlreadyExist,
        ISI_Status_Optane_Concatenate_Driver_OsOnWrongDisk,
        ISI_Status_Optane_Concatenate_Driver_FileCacheSizeTooBig,
        ISI_Status_Optane_Concatenate_Driver_FileCacheSizeTooSmall,
        ISI_Status_Optane_Concatenate_Driver_NoSpaceForMetadata,
        ISI_Status_Optane_Concatenate_Driver_InternalError,
        ISI_Status_Optane_Concatenate_Driver_ConfigurationNotSupported,
        ISI_Status_Optane_Concatenate_Driver_StartBoundaryTooSmall,
        ISI_Status_Optane_Concatenate_ISDI2_AlreadyEnabled,
        ISI_Status_Optane_Concatenate_ISDI2_FastMediaNotClean,
        ISI_Status_ISDI2_BlockCacheVolumeAlreadyPresent,
        ISI_Status_ISDI2_FastMediaInvalidForCache,
        ISI_Status_ISDI2_FastMediaTooSmallForCache,
        ISI_Status_ISDI2_UnallocatedSpaceInvalid,
        ISI_Status_ISDI2_BlockCacheSizeInvalid,
        ISI_Status_ISDI2_BlockCacheCreationFailed,
        ISI_Status_ISDI2_Set_BlockCache_AccelerateModeFailed,
        ISI_Status_Optane_Concatenate_ISDI2_AccelerateWithBlockCacheFailed,
        ISI_Status_Optane_Concatenate_ISDI2_SpecifiedFileCacheTooBig,
        ISI_Status_Optane_Concatenate_ISDI2_NoDiskPairFound,
        ISI_Status_Optane_Concatenate_ISDI2_ManyDiskPairsFound,
        /// <summary>
        /// This member is 51. Numbering runs on across the Optane and ISDI2 prefixes, since only
        /// the numeric value matters for lookup.
        /// </summary>
        ISI_Status_Optane_Driver_FeatureNotSupported,
        ISI_Status_Optane_Concatenate_Driver_DiskPairDiskIdAreEqual,
        ISI_Status_Optane_Concatenate_Driver_DiskPairFastDiskNotSupported,
        ISI_Status_Optane_Concatenate_Driver_DiskPairSlowDiskNotSupported,
        ISI_Status_Optane_Concatenate_Driver_DiskPairFastDiskIsTooBig,
        ISI_Status_Optane_Concatenate_Driver_DiskPairInternalError,
        ISI_Status_Optane_ISDI2_ServiceCommandNotCreated,
        ISI_Status_Optane_ISDI2_MigrationServiceNotFound,
        ISI_Status_Optane_ISDI2_MinifilterServiceNotFound,
        ISI_Status_Optane_Separate_Driver_ConcatenatedVolumeNotExist,
        ISI_Status_Optane_Separate_Driver_MigrationAlreadyRunning,
        ISI_Status_Optane_Separate_ISDI2_OptaneVolumeNotFound,
        ISI_Status_ISDI2_DeAccelerateFromBlockCacheFailed,
        ISI_Status_Optane_Separate_ISDI2_DeAccelerateFromBlockCacheFailed,
        ISI_Status_Optane_Separate_ISDI2_DestroyingBlockCacheFailed,
        ISI_Status_Optane_Concatenate_Driver_DiskInternalError,
        ISI_Status_Optane_Concatenate_Driver_DiskVolumeNotExist,
        ISI_Status_Optane_Concatenate_Driver_DiskIsNotDisk,
        ISI_Status_Optane_Concatenate_Driver_DiskIncorrectBlockSize,
        ISI_Status_Optane_Concatenate_Driver_DiskTooSmall,
        ISI_Status_Optane_Concatenate_Driver_DiskIncorrectDiskType,
        ISI_Status_Optane_Concatenate_Driver_DiskIncorrectPartitionType,
        ISI_Status_Optane_Driver_MetadataOperation_DiskNotExists,
        ISI_Status_Optane_Driver_MetadataOperation_Failed,
        /// <summary>
        /// The four shrink statuses run from 75 to 78. The error factory gives 75, 77 and 78 the
        /// long not-enough-space text and 76 the short one.
        /// </summary>
        ISI_Status_ISDI2_Shrink_FailedGeneric,
        ISI_Status_ISDI2_Shrink_LastPartitionNotData,
        ISI_Status_ISDI2_Shrink_LastPartitionTooSmall,
        ISI_Status_ISDI2_Shrink_NotEnoughSpace,
        ISI_Status_Optane_ISDI2_SettingBlockCacheToSafe_Failed,
        /// <summary>
        /// This is the highest value, 80. Appending a member after it keeps all earlier numbers,
        /// but inserting one above it shifts every member that follows.
        /// </summary>
        ISI_Status_ISDI2_NoControllerFound
    };
}
